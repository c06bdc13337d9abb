/*
 * Declares day, week and month reads of usage statistics and print logs for a given date. Each
 * read hands its data back through an out parameter and returns an int.
 */
using System;

namespace AutoDailyStorage
{
    /// <summary>
    /// 情報読み込みI/F
    /// </summary>
    public interface IInfoReader
    {
        int GetDailyInfo(DateTime dateTime, out DailyInfo dailyInfo);
        int GetWeeklyInfo(DateTime dateTime, out WeeklyInfo weeklyInfo);
        int GetMonthlyInfo(DateTime dateTime, out MonthlyInfo monthlyInfo);
        int GetDailyPrinterLogInfo(DateTime dateTime, out PrinterLogInfo printerLogInfo);
        int GetWeeklyPrinterLogInfo(DateTime dateTime, out PrinterLogInfo printerLogInfo);
        int GetMonthlyPrinterLogInfo(DateTime dateTime, out PrinterLogInfo printerLogInfo);

        // 統計保管日数の最古エントリ取得
        DateTime GetLastRetentionDateOfSoftOperation(int saveDays);
    }
}
