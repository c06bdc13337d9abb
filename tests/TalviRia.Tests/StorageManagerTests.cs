using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using TalviRia.StorageManager;
using Xunit;

namespace TalviRia.Tests
{
    public class StorageManagerTests : SettingFolder
    {
        private static readonly DateTime Today = DateTime.Now.Date;

        private static void MarkSent(string table, string dateColumn, DateTime at)
        {
            using (var connection = new SQLiteConnection($"Data Source={Setting(table + ".sqlite")};"))
            using (var command = new SQLiteCommand($"UPDATE {table} SET managerSent = 1 WHERE {dateColumn} = @at", connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("@at", at.ToString("yyyy-MM-dd HH:mm:ss"));
                Assert.Equal(1, command.ExecuteNonQuery());
            }
        }

        [Fact]
        public void PowerOnOffRowsAreStoredListedAndPrunedByDistinctDays()
        {
            var store = new PowerOnOffStorageManager { LogRetentionDays = 2 };
            store.Start();
            Assert.True(File.Exists(Setting("PowerOnOffLog.sqlite")));

            foreach (var days in new[] { -10, -5, -3 })
            {
                store.Add(new PowerOnOffInfo { OperationDateTime = Today.AddDays(days).AddHours(9), Type = 1 });
            }
            store.Add(new PowerOnOffInfo { OperationDateTime = Today.AddHours(8), Type = 0 });
            MarkSent("PowerOnOffLog", "operationDateTime", Today.AddDays(-10).AddHours(9));

            var unsent = store.GetLogList(-1).ToList();
            Assert.Equal(new[] { Today.AddDays(-5).AddHours(9), Today.AddDays(-3).AddHours(9), Today.AddHours(8) }, unsent.Select(i => i.OperationDateTime));
            Assert.Single(store.GetLogList(1));
            var period = store.GetLogList(Today.AddDays(-6), -1, Today).ToList();
            Assert.Equal(2, period.Count);

            // Keeps the 2 most recent log days before today, and today.
            store.Remove();
            Assert.Equal(3, store.GetLogList(Today.AddYears(-1), -1).Count());
            Assert.DoesNotContain(store.GetLogList(Today.AddYears(-1), -1), i => i.OperationDateTime < Today.AddDays(-5));
        }

        [Fact]
        public void RunningStateAndFileOperationRowsAreStored()
        {
            var running = new RunningStateStorageManager();
            running.Start();
            running.Add(new RunningStateInfo { OperationDateTime = Today.AddHours(10), State = 2 });
            Assert.Equal(2, running.GetLogList(-1).Single().State);

            var files = new FileOperationStorageManager();
            files.Start();
            var info = new FileOperationInfoEx { OperationDateTime = Today.AddHours(11), FileName = "見積'書.xlsx", FilePath = @"C:\work\見積'書.xlsx", OperationType = 2 };
            // AddAll stores each row; a repeat of the same time, path and type is ignored.
            files.AddAll(new[] { info, info });
            var stored = files.GetLogList(-1).Single();
            Assert.Equal("見積'書.xlsx", stored.FileName);
            Assert.Equal(2, stored.OperationType);
        }

        [Fact]
        public void UsbRowsAreStoredAndPrunedBeforeTheRetentionCutoff()
        {
            var store = new UsbStorageManager { LogRetentionDays = 3 };
            store.Start();
            store.AddAll(new[]
            {
                new UsbOperationInfo(Today.AddDays(-4), "1", "E:", "", "", "Vendor", "Stick", "SN1", "copy"),
                new UsbOperationInfo(Today.AddDays(-3), "2", "E:", @"C:\dst", "a.txt", "Vendor", "Stick", "SN1", "copy"),
                new UsbOperationInfo(Today, "1", "F:", "", "", "Other", "Disk", "SN2", ""),
            });
            Assert.Equal(3, store.GetLogList(-1).Count());

            store.Remove();
            Assert.Equal(new[] { "SN1", "SN2" }, store.GetLogList(-1).Select(i => i.SerialName));
            Assert.Equal("a.txt", store.GetLogList(-1).First().CopyToFileName);
        }
    }
}
