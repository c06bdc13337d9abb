using System.Collections.Generic;

namespace AutoDailyStorage
{
    /// <summary>
    /// 月次情報
    /// </summary>
    public class MonthlyInfo
    {
        /// <summary>
        /// 作業時間情報 (1 日から 1 日 1 件、その月の日数ぶん)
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
