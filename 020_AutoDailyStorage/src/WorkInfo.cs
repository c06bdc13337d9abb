using System;

namespace AutoDailyStorage
{
    /// <summary>
    /// 作業時間情報
    /// </summary>
    public class WorkInfo {

        /// <summary>
        /// 開始時間
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 終了時間
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// 操作時間合計[分]
        /// </summary>
        public int SumOfManipulationTime { get; set; }
    }
}
