using System.Collections.Generic;

namespace AutoDailyStorage
{
    /// <summary>
    /// manage I/F
    /// </summary>
    public interface IManagerOperation
    {
        /// <summary>
        /// Entries added here are the ones that the removal and list methods below work on.
        /// </summary>
        void AddSoftOperationInfo(TalviRia.SoftOperationInfo info);

        /// <summary>
        /// 現在保持している最終兼旧から指定した日付(daysBefore)以上のエントリを削除する。
        /// </summary>
        void RemoveSoftOperationInfo(int daysBefore);

        /// <summary>
        /// 最終 maxItemNum ぶんを新しい順に返す
        /// </summary>
        IEnumerable<TalviRia.SoftOperationInfo> GetSoftOperationInfoList(int maxItemNum);

        /// <summary>
        /// 印刷ログ読み込み
        /// </summary>
        IPrinterLogReader PrinterLogReader { set; }
    }
}
