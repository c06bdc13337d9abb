using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Xunit;

namespace TalviRia.Tests
{
    public class CommonFuncTests : SettingFolder
    {
        [Fact]
        public void PersonalInformationIsFoundInText()
        {
            var text = "申込者: 佐藤 花子 (マイナンバー 123456789018)、東京都新宿区西新宿2-8-1。控え 123456789011、山田さん";

            int[] totals;
            string[] matched;
            // One value per category, 250 each; totals and matched come back in the same index
            // order.
            CommonFunc.GetPrivateInfoMatched(text, new[] { 250, 250, 250, 250 }, out totals, out matched);

            Assert.Equal(1, totals[0]);                     // only the number with a valid check digit
            // Matches are masked: the first 6 of the 12 digits become asterisks.
            Assert.Equal("******789018", matched[0]);
            // Names are joined with one space, in the order they occur.
            Assert.Equal("佐藤 山田", matched[1]);
            // Only 東京都 is reported, not the ward or street that follow it.
            Assert.Equal("東京都", matched[2]);
            Assert.Equal(1, totals[3]);

            // The list gives the number unmasked and, like the count, leaves out 123456789011.
            Assert.Equal(new[] { "123456789018" }, CommonFunc.GetMyNumberList(text, 1000));
        }

        [Fact]
        public void CsvLineBecomesARecordOnlyWhenEveryFieldParses()
        {
            // Three comma-separated fields: a date-time and two integers.
            var info = CommonFunc.ToObject<PowerOnOffInfo>("2026/12/01 08:00:00,1,0");
            DateTime registered;
            Assert.True(CommonFunc.GetDateTimeRegistered(info, out registered));
            Assert.Equal(new DateTime(2026, 12, 1, 8, 0, 0), registered);

            // A missing field or a non-numeric one gives null, never a partial record.
            Assert.Null(CommonFunc.ToObject<PowerOnOffInfo>("2026/12/01 08:00:00,1"));
            Assert.Null(CommonFunc.ToObject<PowerOnOffInfo>("2026/12/01 08:00:00,on,0"));
        }

        [Fact]
        public void ChangedTableSchemaKeepsTheRows()
        {
            // The settings folder is empty for each test class, so the database starts out absent.
            var cs = $"Data Source={Setting("schema.sqlite")};";
            DatabaseManager.CreateTable(cs, "Memo", "CREATE TABLE Memo(id INTEGER PRIMARY KEY, body TEXT)");
            Assert.True(DatabaseManager.ExecuteNonQuery(cs, "INSERT INTO Memo(id, body) VALUES(1, 'kept')"));

            // Adding a trailing column that has a default copies the rows across and fills
            // managerSent with 0.
            DatabaseManager.CreateTable(cs, "Memo", "CREATE TABLE Memo(id INTEGER PRIMARY KEY, body TEXT, managerSent INTEGER DEFAULT 0)");

            using (var connection = new SQLiteConnection(cs))
            using (var command = new SQLiteCommand("SELECT body || ':' || managerSent FROM Memo", connection))
            {
                connection.Open();
                Assert.Equal("kept:0", command.ExecuteScalar());
            }

            // A new column count cannot be copied by position: the old table stays with its rows.
            DatabaseManager.CreateTable(cs, "Memo", "CREATE TABLE Memo(id INTEGER PRIMARY KEY, body TEXT, tag TEXT, managerSent INTEGER DEFAULT 0)");
            using (var connection = new SQLiteConnection(cs))
            using (var command = new SQLiteCommand("SELECT body FROM prevMemo", connection))
            {
                connection.Open();
                Assert.Equal("kept", command.ExecuteScalar());
            }
        }

        [Fact]
        public void EqualUsbRecordsAreOneInAHashSet()
        {
            var record = new UsbOperationInfo(new DateTime(2026, 12, 1, 9, 30, 0), "コピー", "E:", @"E:", "a.txt", "V", "P", "S1", "USB");
            var records = new HashSet<UsbOperationInfo> { record };
            // The copy must be equal and hash the same, so Add reports it as a duplicate.
            Assert.False(records.Add(new UsbOperationInfo(record)));
        }
    }
}
