/*
 * Declares a print-log read for a start-to-end time range, with the results placed into a list the
 * caller supplies.
 */
using System;
using System.Collections.Generic;

namespace AutoDailyStorage
{
    /// <summary>
    /// 印刷情報 Read I/F
    /// </summary>
    public interface IPrinterLogReader
    {
        void Read(DateTime startDateTime, DateTime endDateTime, List<TalviRia.PrintOperationInfoEx> printerLogList);
    }
}
