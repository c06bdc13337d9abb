using System.Collections.Generic;

namespace AutoDailyStorage
{
    /// <summary>
    /// 週次情報 (日曜日から土曜日まで)
    /// </summary>
    public class WeeklyInfo
    {
        /// <summary>
        /// 作業時間情報 (日曜日から 1 日 1 件、7 件)
        /// </summary>
        public List<WorkInfo> WorkInfoList { get; set; }

        /// <summary>
        /// アプリケーション使用状況
        /// </summary>
        public List<WindowWorkInfo> WindowWorkInfoList { get; set; }

        /// <summary>
        /// 操作時間合計[分] (アプリケーション使用状況の合計)
        /// </summary>
        public int SumOfManipulationTime { get; set; }
    }
}
