/*
 * Decides which worlds and stages are open from the saved stage scores. A world opens when its
 * first stage number is in the default list, or when total score across all recorded stages
 * reaches 24 for each world before it. Inside an open world, a stage opens if it is the world's
 * first stage, already has a positive score, or its predecessor by number has one.
 */
using System.Linq;
using CutTheBalloon.Database;
using PrimeFramework.Semantic;

namespace CutTheBalloon
{
    public static class UnlockManager
    {
        // 次ワールドのマップが開くための所定の星数
        const int REQUIRED_STARS_PER_WORLD = 24;
        // 次ワールドのマップが開くための所定のステージ数
        const int STAGES_PER_WORLD = 10;
        // 最初から開放されるステージの一覧
        static readonly int[] DEFAULT_UNLOCKED_STAGES = new[]
        {
            1,
            11,
        };

        public static bool IsUnlockedWorld(World world)
        {
            var stageAsset = UserDatabase.Instance.Stage;
            // ワールド1だったらindex0
            var worldIndex = stageAsset.World.IndexOf(world);
            // Example: index 0 gives stage 1 and index 1 gives stage 11. Both are in the default
            // list, so the first two worlds open without stars. Index 2 gives stage 21 and needs
            // 48 stars.
            var worldFirstStageNo = worldIndex * STAGES_PER_WORLD + 1;
            return DEFAULT_UNLOCKED_STAGES.ToList().Contains(worldFirstStageNo) ||
                   HasRequiredStarsInWorld(worldIndex);
        }

        public static bool IsUnlockedStage(Database.Stage stage)
        {
            // The stage's Text must parse as an integer, or int.Parse throws FormatException.
            var stageNo = int.Parse(stage.Text);
            var world = UserDatabase.Instance.Stage.World.Find(w => w.Stage.Contains(stage));
            if (IsUnlockedWorld(world))
            {
                if (world.Stage.First().Equals(stage))
                {
                    return true;
                }
                var currentStageScoreData = UserDatabase.Instance.StageRecord.StageData.FindScore(stage);
                var hasScore = currentStageScoreData != null && currentStageScoreData.Score > 0;
                if (hasScore) 
                {
                    return true;
                }
                // The predecessor is searched only within the same world, by number minus one.
                var prevStage = world.Stage.Find(s => int.Parse(s.Text) == stageNo - 1);
                if (prevStage != null) 
                {
                    var prevStageScoreData = UserDatabase.Instance.StageRecord.StageData.FindScore(prevStage);
                    var prevScoreExist = prevStage != null && prevStageScoreData != null && prevStageScoreData.Score > 0;
                    return prevScoreExist;
                }
            }
            // Reached when the world is locked, or when no predecessor with that number exists in
            // the world.
            return false;
        }

        static bool HasRequiredStarsInWorld(int worldIndex)
        {
            var minStars = worldIndex * REQUIRED_STARS_PER_WORLD;
            // Sums Score over every recorded stage in all worlds, not only the worlds before this
            // one.
            return minStars <= UserDatabase.Instance.StageRecord.StageData.ScoreDatas.Sum(s => s.Score);
        }
    }
}
