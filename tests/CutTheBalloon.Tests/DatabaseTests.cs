/*
 * Tests saved user data and unlock rules through UserDatabase.Instance, starting from the fresh
 * save the GameTest base is expected to give (one orb, no stage selected). Each update is an
 * observable subscribed at once, and the assertions after it rely on the write having taken effect
 * by then.
 */
using System.Linq;
using CutTheBalloon.Database;
using PrimeFramework.DI;
using UniRx;
using UnityEngine;
using Xunit;

namespace CutTheBalloon.Tests
{
    public class DatabaseTests : GameTest
    {
        /// <summary>
        /// Zero-based world and stage indexes into the live stage list.
        /// </summary>
        private static Database.Stage StageOf(int world, int index) => UserDatabase.Instance.Stage.World[world].Stage[index];

        [Fact]
        public void ProgressIsSavedAndSurvivesANewRun()
        {
            var database = UserDatabase.Instance;
            Assert.Equal(1, database.UserRecord.UserData.Orb);
            Assert.Null(database.StageRecord.StageData.LastSelectedStage);

            var stage = StageOf(0, 2);
            // A lower second score must not replace the first: the reloaded score is expected to
            // stay 3.
            database.StageRecord.UpdateStageScoreAsObservable(stage.StagePath, 3).Subscribe();
            database.StageRecord.UpdateStageScoreAsObservable(stage.StagePath, 2).Subscribe();
            database.StageRecord.UpdateSelectedStageAsObservable(stage).Subscribe();
            // Adds to the single starting orb, so the reloaded count must be 3.
            database.UserRecord.OrbUpdateAsObservable(2).Subscribe();

            // The reloaded instance must be a new object, so the values below can only come from
            // what was saved.
            NewRun();
            var reloaded = UserDatabase.Instance;
            Assert.NotSame(database, reloaded);
            Assert.Equal(3, reloaded.StageRecord.StageData.FindScore(stage).Score);
            Assert.Equal(stage.StagePath, reloaded.StageRecord.StageData.LastSelectedStage.StagePath);
            Assert.Equal(3, reloaded.UserRecord.UserData.Orb);
        }

        [Fact]
        public void WorldsOpenByDefaultOrByStars()
        {
            var worlds = UserDatabase.Instance.Stage.World;
            Assert.True(UnlockManager.IsUnlockedWorld(worlds[0]));
            Assert.True(UnlockManager.IsUnlockedWorld(worlds[1]));
            Assert.False(UnlockManager.IsUnlockedWorld(worlds[2]));

            // Sixteen stages at score 3, taken in world order, are expected to be enough to open
            // the third world.
            foreach (var stage in worlds.SelectMany(w => w.Stage).Take(16))
            {
                UserDatabase.Instance.StageRecord.UpdateStageScoreAsObservable(stage.StagePath, 3).Subscribe();
            }

            Assert.True(UnlockManager.IsUnlockedWorld(worlds[2]));
        }

        [Fact]
        public void StagesOpenWhenFirstScoredOrAfterAScoredStage()
        {
            var record = UserDatabase.Instance.StageRecord;
            Assert.True(UnlockManager.IsUnlockedStage(StageOf(0, 0)));
            Assert.True(UnlockManager.IsUnlockedStage(StageOf(1, 0)));
            Assert.False(UnlockManager.IsUnlockedStage(StageOf(0, 1)));

            record.UpdateStageScoreAsObservable(StageOf(0, 0).StagePath, 1).Subscribe();
            // Scoring index 5 while 1 to 4 are unscored opens it and the stage after it, while
            // index 2 stays shut because index 1 has no score.
            record.UpdateStageScoreAsObservable(StageOf(0, 5).StagePath, 2).Subscribe();

            Assert.True(UnlockManager.IsUnlockedStage(StageOf(0, 1)));
            Assert.False(UnlockManager.IsUnlockedStage(StageOf(0, 2)));
            Assert.True(UnlockManager.IsUnlockedStage(StageOf(0, 5)));
            Assert.True(UnlockManager.IsUnlockedStage(StageOf(0, 6)));
        }

        [Fact]
        public void ScoresStaySortedByPathWithOneEntryEach()
        {
            var data = UserDatabase.Instance.StageRecord.StageData;
            // Written out of order and with a repeated path: the list must come out as a then b,
            // with b holding its later score 3.
            data.UpdateScore("b", 1);
            data.UpdateScore("a", 2);
            data.UpdateScore("b", 3);

            Assert.Equal(new[] { "a", "b" }, data.ScoreDatas.Select(s => s.StagePath));
            Assert.Equal(3, data.ScoreDatas[1].Score);
        }

        [Fact]
        public void ManagerIsBoundOnceAndItsHookGivesItACopyOfTheStageList()
        {
            var database = UserDatabase.Instance;
            // Binding again must hand back the existing instance, and the scene must hold only one
            // UserDatabase.
            Assert.Same(database, Container.BindToManager<UserDatabase>());
            Assert.Single(Object.FindObjectsOfType<UserDatabase>());

            var asset = Resources.Load<StageScriptableObject>("Database/Stage");
            Assert.NotSame(asset, database.Stage);
            Assert.Equal(asset.World.Count, database.Stage.World.Count);
        }
    }
}
