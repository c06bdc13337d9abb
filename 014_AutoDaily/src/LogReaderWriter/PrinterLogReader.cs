using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using AutoDailyStorage;
using TalviRia;

namespace AutoDaily.LogReaderWriter
{
    /// <summary>
    /// レポート用に印刷ログの保存先 (GlobalParams.PrinterStoragePath の PrinterLog) を読む
    /// </summary>
    public class PrinterLogReader : IPrinterLogReader
    {
        /// <summary>
        /// startDateTime 以上 endDateTime 未満を古い順に加える
        /// </summary>
        public void Read(DateTime startDateTime, DateTime endDateTime, List<PrintOperationInfoEx> printerLogList)
        {
            if (!File.Exists(GlobalParams.PrinterStoragePath))
            {
                return;
            }
            using (var connection = new SQLiteConnection($"Data Source={GlobalParams.PrinterStoragePath};"))
            using (var context = new DataContext(connection))
            {
                printerLogList.AddRange(context.GetTable<PrintOperationInfoEx>()
                    .Where(i => i.OperationDateTime >= startDateTime && i.OperationDateTime < endDateTime)
                    .OrderBy(i => i.OperationDateTime));
            }
        }
    }
}
