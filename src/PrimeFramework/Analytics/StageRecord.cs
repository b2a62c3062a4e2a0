namespace PrimeFramework.Analytics
{

    /// <summary>
    /// レベルのデータ.
    /// </summary>
    public class StageRecord
    {
        /// <summary>
        /// Every call is forwarded to this tool unchanged.
        /// </summary>
        private readonly IKpiTool _kpiTool;

        public StageRecord(IKpiTool kpiTool)
        {
            _kpiTool = kpiTool;
        }

        /// <summary>
        /// - FirstTimeExperience. 
        /// {obj.name: iOSやAndroidのボタン名。obj.param: ゲームごとに取るユーザーの数値（ベストスコアやコイン枚など）を上げていただければ}
        /// </summary>
        /// <param name="name"></param>
        /// <param name="param"></param>
        public void FirstTimeExperience(string name, string param = null)
        {
            // A missing param stays null and is passed on as is.
            _kpiTool.FirstTimeExperience(name, param);
        }


        /// <summary>
        /// - LevelStart.
        /// {levelNum: ステージレベル or チュートリアル区切り}
        /// </summary>
        public void LevelStart(int level)
        {
            // Vendors label the event with this number as given, for example "Level 3". Start,
            // fail and complete for one level should therefore pass the same number.
            _kpiTool.LevelStart(level);
        }

        /// <summary>
        /// - LevelFail.
        /// {levelNum: ステージレベル or チュートリアル区切り
        /// }
        /// </summary>
        public void LevelFail(int level)
        {
            _kpiTool.LevelFail(level);
        }

        /// <summary>
        /// - LevelComplete.
        /// {levelNum: ステージレベル or チュートリアル区切り}
        /// </summary>
        public void LevelComplete(int level)
        {
            _kpiTool.LevelComplete(level);
        }
    }
}
