using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalviRia;
using Xunit;

namespace AutoDailyStorage.Tests
{
    public class StorageManagerTests : IDisposable
    {
        // 2024-06-09 is a Sunday, so the week of 6/10 starts there.
        private static readonly DateTime Mon = new DateTime(2024, 6, 10);

        /// <summary>
        /// Each test gets its own folder, so the SQLite file starts empty.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "autodailystorage-" + Guid.NewGuid().ToString("N"));

        public StorageManagerTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        // The settings folder path ends in a backslash, as GlobalParams.SettingFolderPath does.
        private StorageManager Store()
        {
            return new StorageManager(folder + @"\");
        }

        private static SoftOperationInfo Entry(DateTime accessTime, string name)
        {
            // The tests read Name and Path back. The other fields only need to be present.
            return SoftOperationInfo.Create(accessTime, "", name, "1.0", name + ".exe", "", @"C:\Apps\" + name + ".exe", "", name);
        }

        private class PrinterLogReader : IPrinterLogReader
        {
            public List<PrintOperationInfoEx> Rows = new List<PrintOperationInfoEx>();

            public void Read(DateTime startDateTime, DateTime endDateTime, List<PrintOperationInfoEx> printerLogList)
            {
                // Start is included and end excluded, so a row at a period's end belongs to the
                // next period.
                printerLogList.AddRange(Rows.Where(r => startDateTime <= r.OperationDateTime && r.OperationDateTime < endDateTime));
            }
        }

        [Fact]
        public void WorkTimesAndMinutesPerApplicationAreComputedForTheDayWeekAndMonth()
        {
            var store = Store();
            foreach (var entry in new[]
            {
                Entry(new DateTime(2024, 5, 31, 10, 0, 0), "chrome"),
                Entry(Mon.AddHours(9).AddSeconds(10), "chrome"),
                Entry(Mon.AddHours(9).AddSeconds(40), "chrome"),
                Entry(Mon.AddHours(9).AddMinutes(1), "chrome"),
                Entry(Mon.AddHours(9).AddMinutes(5), "excel"),
                Entry(Mon.AddHours(17.5), "chrome"),
                Entry(Mon.AddDays(1).AddHours(8.75), "excel"),
                Entry(Mon.AddDays(1).AddHours(8.75).AddMinutes(1), "excel"),
                Entry(Mon.AddDays(1).AddHours(18), "explorer"),
            })
            {
                store.AddSoftOperationInfo(entry);
            }

            Assert.Equal(0, store.GetDailyInfo(Mon.AddHours(12), out var daily));
            Assert.Equal(Mon.AddHours(9).AddSeconds(10), daily.WorkInfo.StartTime);
            Assert.Equal(Mon.AddHours(17.5), daily.WorkInfo.EndTime);
            // Each distinct minute with an entry counts once. Chrome's two entries in the 9:00
            // minute count once; with 9:01 and 17:30 that makes 3. Excel adds 1 at 9:05, so the
            // total is 4.
            Assert.Equal(4, daily.WorkInfo.SumOfManipulationTime);
            Assert.Equal(new[] { "chrome:3", "excel:1" }, daily.WindowWorkInfoList.Select(w => w.WindowTitle + ":" + w.SumOfManipulationTime));

            Assert.Equal(0, store.GetWeeklyInfo(Mon.AddDays(3), out var weekly));
            Assert.Equal(7, weekly.WorkInfoList.Count);
            // Seven days from Sunday. Index 1 is Mon with 4 minutes. Index 2 is the next day:
            // excel 2, explorer 1.
            Assert.Equal(new[] { 0, 4, 3, 0, 0, 0, 0 }, weekly.WorkInfoList.Select(w => w.SumOfManipulationTime));
            Assert.Equal(Mon.AddDays(1).AddHours(8.75), weekly.WorkInfoList[2].StartTime);
            Assert.Equal(Mon.AddDays(1).AddHours(18), weekly.WorkInfoList[2].EndTime);
            Assert.Equal(new[] { "chrome:3", "excel:3", "explorer:1" }, weekly.WindowWorkInfoList.Select(w => w.WindowTitle + ":" + w.SumOfManipulationTime));
            // 4 + 3 minutes over the week.
            Assert.Equal(7, weekly.SumOfManipulationTime);

            Assert.Equal(0, store.GetMonthlyInfo(Mon.AddDays(20), out var monthly));
            // One row per day of Mon's month. Index 9 is the tenth day, which is Mon.
            Assert.Equal(30, monthly.WorkInfoList.Count);
            Assert.Equal(Mon.AddHours(9).AddSeconds(10), monthly.WorkInfoList[9].StartTime);
            Assert.Equal(7, monthly.SumOfManipulationTime);
        }

        [Fact]
        public void PrinterLogInfoIsReadThroughThePrinterLogReaderForThePeriod()
        {
            var store = Store();
            // With no PrinterLogReader set, the result is 1 and the info is null.
            Assert.Equal(1, store.GetDailyPrinterLogInfo(Mon, out var none));
            Assert.Null(none);

            var reader = new PrinterLogReader();
            reader.Rows.Add(new PrintOperationInfoEx { OperationDateTime = Mon.AddHours(10), Title = "見積書", PageNum = 2 });
            reader.Rows.Add(new PrintOperationInfoEx { OperationDateTime = Mon.AddDays(1), Title = "請求書", PageNum = 1 });
            store.PrinterLogReader = reader;

            // The day is taken whole, so a call at 15:00 gets the 10:00 row. The next day's
            // midnight row is at the excluded end.
            Assert.Equal(0, store.GetDailyPrinterLogInfo(Mon.AddHours(15), out var daily));
            Assert.Equal("見積書", daily.PrinterLogList.Single().Title);
            Assert.Equal(0, store.GetWeeklyPrinterLogInfo(Mon, out var weekly));
            Assert.Equal(2, weekly.PrinterLogList.Count);
        }

        [Fact]
        public void OldEntriesAreRemovedAndTheNewestAreListedFirst()
        {
            var store = Store();
            foreach (var day in new[] { 1, 5, 8, 10 })
            {
                store.AddSoftOperationInfo(Entry(new DateTime(2024, 6, day, 9, 0, 0), "app" + day));
            }
            store.AddSoftOperationInfo(Entry(Mon.AddHours(11), "later"));

            // The oldest entry that survives removal with 3: the one two days before the newest
            // entry's day.
            Assert.Equal(new DateTime(2024, 6, 8, 9, 0, 0), store.GetLastRetentionDateOfSoftOperation(3));
            // Entries 3 or more days before the newest entry's day (6/10) go.
            store.RemoveSoftOperationInfo(3);

            // Reopening from the same folder proves the removal reached the file.
            Assert.True(File.Exists(Path.Combine(folder, "SoftOperationLog.sqlite")));
            var reopened = Store();
            // -1 lists every entry, newest first.
            Assert.Equal(new[] { "later", "app10", "app8" }, reopened.GetSoftOperationInfoList(-1).Select(i => i.Name));
            // A positive count keeps only that many of the newest.
            Assert.Equal(new[] { "later", "app10" }, reopened.GetSoftOperationInfoList(2).Select(i => i.Name));
            Assert.Equal(@"C:\Apps\later.exe", reopened.GetSoftOperationInfoList(1).Single().Path);
            // After removal the oldest remaining entry is also the answer for 30 days.
            Assert.Equal(new DateTime(2024, 6, 8, 9, 0, 0), reopened.GetLastRetentionDateOfSoftOperation(30));
        }

        [Fact]
        public void APeriodWithoutEntriesGivesEmptyInfo()
        {
            var store = Store();
            // With no entries the result is default(DateTime), not an exception.
            Assert.Equal(default(DateTime), store.GetLastRetentionDateOfSoftOperation(7));
            Assert.Empty(store.GetSoftOperationInfoList(5));
            store.AddSoftOperationInfo(Entry(Mon.AddHours(9), "chrome"));

            // A day without entries still returns 0, with a zero StartTime and an empty list.
            Assert.Equal(0, store.GetDailyInfo(Mon.AddDays(1), out var daily));
            Assert.Equal(new DateTime(), daily.WorkInfo.StartTime);
            Assert.Equal(0, daily.WorkInfo.SumOfManipulationTime);
            Assert.Empty(daily.WindowWorkInfoList);

            // The week before the only entry: all seven days come back empty.
            Assert.Equal(0, store.GetWeeklyInfo(Mon.AddDays(-7), out var weekly));
            Assert.All(weekly.WorkInfoList, w => Assert.Equal(new DateTime(), w.EndTime));
            Assert.Equal(0, weekly.SumOfManipulationTime);
        }
    }
}
