using System.Collections.Generic;
using TalviRia;

namespace AutoDailyStorage
{
    /// <summary>
    /// 印刷ログ情報
    /// </summary>
    public class PrinterLogInfo
    {
        /// <summary>
        /// 期間内の印刷ログ (PrinterLog テーブルの行、IPrinterLogReader が読んだ順)
        /// </summary>
        public List<PrintOperationInfoEx> PrinterLogList { get; set; }
    }
}
