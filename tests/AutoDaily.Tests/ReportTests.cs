using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AutoDaily.LogReaderWriter;
using AutoDaily.ViewModels;
using AutoDailyDevKit;
using MailSend.Tests;
using TalviRia;
using Xunit;

namespace AutoDaily.Tests
{
    public class ReportTests : SettingFolder
    {
        private static bool Submit(AutoDailyStorage.StorageManager storage, string comment)
        {
            bool? result = null;
            Assert.True(MailSendWrapper.SendAsync(new SendReportInfo
            {
                Type = EnumReportType.DAILY, Target = DateTime.Now, Comment = comment, AttachedFileContent = "",
                Subject = CommonFunc.ReplaceTitleTemplate("日報 %DATE% %COMPUTERNAME%", DateTime.Now),
            }, storage, new SmtpInfoCreator(), ok => result = ok));
            WaitUntil(() => result.HasValue);
            return result.Value;
        }

        /// <summary>
        /// What DailyReportWindowVM's command does after reading the store from App.Current (WPF, not here).
        /// </summary>
        [Fact]
        public void ReportNowMailsTheDaysWorkAndPrintsAndLogsEachResult()
        {
            var storage = new AutoDailyStorage.StorageManager(GlobalParams.SettingFolderPath) { PrinterLogReader = new PrinterLogReader() };
            storage.AddSoftOperationInfo(SoftOperationInfo.Create(DateTime.Now, "", "表計算", "1.0", "calc.exe", "", @"C:\calc.exe", "", "表計算"));
            var printLog = $"Data Source={GlobalParams.PrinterStoragePath};";
            DatabaseManager.CreateTable(printLog, "PrinterLog", "CREATE TABLE PrinterLog(accessTime DATETIME, size TEXT, title TEXT, pageNum INT, printerName TEXT, color BIT, duplex BIT, exePath TEXT, doWatermarkPrint BIT, managerSent INT)");
            DatabaseManager.ExecuteNonQuery(printLog, "INSERT INTO PrinterLog VALUES (@p0, 'A4', '見積書', 3, 'LBP', 1, 0, 'word.exe', 0, 0)", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            GlobalSettings.User.DestAddressList[0].Add(new DestAddress { MailAddress = "boss@example.com", SendType = EnumSendType.TO });

            using (var server = new SmtpServer())
            {
                UseSmtp(server.Port);
                Assert.True(Submit(storage, "本日の作業"));
                var mail = server.Messages().Single();
                Assert.Equal("boss@example.com", mail.To.Mailboxes.Single().Address);
                Assert.Equal($"日報 {DateTime.Now.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture)} {Environment.MachineName}", mail.Subject);
                Assert.Contains("表計算", mail.HtmlBody);
                Assert.Contains("見積書\t3\tLBP\tカラー", mail.TextBody);
                Assert.Contains("本日の作業", mail.TextBody);
            }
            UseSmtp(SmtpServer.FreePort());
            Assert.False(Submit(storage, ""));

            var log = new List<dynamic>();
            MailLogReaderWriter.Read(log.Add);
            Assert.Equal(2, log.Count);
            Assert.All(log, i => Assert.Equal(EnumReportType.DAILY, (EnumReportType)i.ReportType));
            Assert.Equal(Properties.Resources.UiTextMailSubmitted, log[0].Message);
            Assert.StartsWith(Properties.Resources.UiTextMailSubmitFailed, (string)log[1].Message);
        }

        /// <summary>
        /// With TimeSeriesDisplay the daily report lists the day's uses in time order, one row for each run of one
        /// application; without it, the totals per application.
        /// </summary>
        [Fact]
        public void TimeSeriesDisplayListsTheDaysApplicationsInTimeOrder()
        {
            var storage = new AutoDailyStorage.StorageManager(GlobalParams.SettingFolderPath) { PrinterLogReader = new PrinterLogReader() };
            var minutes = new[] { 0, 1, 2, 5 };
            var names = new[] { "表計算", "表計算", "メール", "表計算" };
            for (var i = 0; i < minutes.Length; i++)
            {
                storage.AddSoftOperationInfo(SoftOperationInfo.Create(DateTime.Today.AddHours(9).AddMinutes(minutes[i]), "", names[i], "1.0", "", "", "", "", names[i]));
            }
            GlobalSettings.User.DestAddressList[0].Add(new DestAddress { MailAddress = "boss@example.com", SendType = EnumSendType.TO });
            using (var server = new SmtpServer())
            {
                UseSmtp(server.Port);
                GlobalSettings.User.TimeSeriesDisplay = true;
                Assert.True(Submit(storage, ""));
                Assert.Contains("09:00\t09:01\t表計算\n09:02\t09:02\tメール\n09:05\t09:05\t表計算\n", server.Messages().Single().TextBody);
                GlobalSettings.User.TimeSeriesDisplay = false;
                Assert.True(Submit(storage, ""));
                Assert.Contains("表計算\t3" + GenHTML.Properties.Resources.Date_Minute + "\nメール\t1", server.Messages().Last().TextBody);
            }
        }

        /// <summary>
        /// App deletes, at start, the report entries that are the set number of months old, when the setting is on.
        /// </summary>
        [Fact]
        public void ReportDataOlderThanTheSetMonthsIsDeletedWhenTheSettingIsOn()
        {
            var storage = new AutoDailyStorage.StorageManager(GlobalParams.SettingFolderPath);
            foreach (var months in new[] { -8, -2 })
            {
                storage.AddSoftOperationInfo(SoftOperationInfo.Create(DateTime.Now.AddMonths(months), "", months + "", "", "", "", "", "", ""));
            }
            GlobalSettings.User.DeleteAutomaticallyDailyReport = false;
            CommonFunc.DeleteOldReportData(storage);
            Assert.Equal(2, storage.GetSoftOperationInfoList(-1).Count());
            GlobalSettings.User.DeleteAutomaticallyDailyReport = true;
            CommonFunc.DeleteOldReportData(storage);
            Assert.Equal(new[] { "-2" }, storage.GetSoftOperationInfoList(-1).Select(i => i.Name));
        }

        [Fact]
        public void GmailOAuthSelectionSendsThroughGoogleAndWeeklyMayTakeTheDailyRecipients()
        {
            var user = GlobalSettings.User;
            user.DestAddressList[0].Add(new DestAddress { MailAddress = "d@example.com", SendType = EnumSendType.CC });
            user.UseDailySettingByWeekly = true;
            user.CheckedType = EnumSettingType.GMAIL_OAUTH;
            var info = new SmtpInfoCreator().Create(EnumReportType.WEEKLY, "週報");
            Assert.True(info.useGmailOAuth);
            Assert.Equal(new[] { "d@example.com" }, info.cc);

            user.CheckedType = EnumSettingType.GMAIL;
            info = new SmtpInfoCreator().Create(EnumReportType.MONTHLY, "月報");
            Assert.False(info.useGmailOAuth);
            Assert.Equal("smtp.gmail.com", info.smtpHost);
            Assert.Empty(info.cc);
        }

        [Fact]
        public void TestMailReachesTheServerAndTheWindowShowsTheLog()
        {
            using (var server = new SmtpServer())
            {
                UseSmtp(server.Port);
                var vm = new TestMailLogWindowVM();
                vm.Initialize();
                WaitUntil(() => !vm.InProgress);
                Assert.Equal("me@example.com", server.Messages().Single().To.Mailboxes.Single().Address);
                Assert.Contains(MailSend.Properties.Resources.LogMessage_SmtpConnectOk, vm.TestMailText);
            }
        }

        /// <summary>
        /// Tasks sends a report when its flag is set and its period ended after PrevDayMailSendTime: OVER_DAY at
        /// midnight for the day before, SPECIFIED_TIME at that minute for the day itself; weeks begin on Sunday.
        /// </summary>
        [Fact]
        public void ScheduledReportIsDueOnceItsPeriodEndedAfterThePreviousSend()
        {
            var user = GlobalSettings.User;
            user.SubmitReport = new[] { true, false, true };
            user.SubmitTimeType = EnumSubmitTimeType.OVER_DAY;
            DateTime target;
            user.PrevDayMailSendTime = new DateTime(2026, 12, 15, 10, 0, 0);
            Assert.True(Tasks.IsReportDue(user, EnumReportType.DAILY, new DateTime(2026, 12, 16, 0, 0, 30), out target));
            Assert.Equal(new DateTime(2026, 12, 15), target);
            user.PrevDayMailSendTime = new DateTime(2026, 12, 16, 0, 0, 30);
            Assert.False(Tasks.IsReportDue(user, EnumReportType.DAILY, new DateTime(2026, 12, 16, 23, 59, 0), out target));

            user.SubmitTimeType = EnumSubmitTimeType.SPECIFIED_TIME;
            user.SpecificHour = 18;
            user.SpecificMinute = 30;
            Assert.False(Tasks.IsReportDue(user, EnumReportType.DAILY, new DateTime(2026, 12, 16, 18, 29, 59), out target));
            Assert.True(Tasks.IsReportDue(user, EnumReportType.DAILY, new DateTime(2026, 12, 16, 18, 30, 0), out target));
            Assert.Equal(new DateTime(2026, 12, 16), target);

            user.SubmitTimeType = EnumSubmitTimeType.OVER_DAY;
            user.PrevDayMailSendTime = new DateTime(2026, 12, 12, 9, 0, 0);
            Assert.False(Tasks.IsReportDue(user, EnumReportType.WEEKLY, new DateTime(2026, 12, 13, 8, 0, 0), out target));
            user.SubmitReport[1] = true;
            Assert.True(Tasks.IsReportDue(user, EnumReportType.WEEKLY, new DateTime(2026, 12, 13, 8, 0, 0), out target));
            Assert.Equal(new DateTime(2026, 12, 12), target);
            Assert.False(Tasks.IsReportDue(user, EnumReportType.WEEKLY, new DateTime(2026, 12, 12, 23, 59, 0), out target));

            user.PrevDayMailSendTime = new DateTime(2026, 12, 31, 0, 1, 0);
            Assert.False(Tasks.IsReportDue(user, EnumReportType.MONTHLY, new DateTime(2026, 12, 31, 23, 59, 0), out target));
            Assert.True(Tasks.IsReportDue(user, EnumReportType.MONTHLY, new DateTime(2027, 1, 1, 0, 0, 30), out target));
            Assert.Equal(new DateTime(2026, 12, 31), target);
        }
    }
}
