using System.Collections.Generic;

namespace AutoDailyStorage
{
    /// <summary>
    /// 日次情報
    /// </summary>
    public class DailyInfo
    {
        /// <summary>
        /// 作業時間情報 (その日にエントリがなければ既定の時刻と 0 分)
        /// </summary>
        public WorkInfo WorkInfo { get; set; }

        /// <summary>
        /// アプリケーション使用状況
        /// </summary>
        public List<WindowWorkInfo> WindowWorkInfoList { get; set; }

        /// <summary>
        /// 時系列のアプリケーション使用状況 (使用した順)
        /// </summary>
        public List<WindowWorkInfoEx> WindowWorkInfoExList { get; set; }
    }
}
