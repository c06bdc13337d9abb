using System;
using System.Collections.Generic;
using System.Linq;
using ADMonitorImporter;
using AutoDaily.Helper;
using AutoDaily.ViewModels;
using Livet.Messaging;
using TalviRia;
using TalviRia.StorageManager;
using Xunit;

namespace AutoDaily.Tests
{
    public class MonitorTests : SettingFolder
    {
        /// <summary>
        /// The history views read as below; their search methods also hold the MessageBox of the 10,000-row
        /// notice, so they do not run here.
        /// </summary>
        [Fact]
        public void StartedMonitorsServeThePrintAndUsbLogsTheHistoryViewsRead()
        {
            ManagerHelper.Instance.Initialize();
            try
            {
                new PrinterStorageManager().Add(new PrintOperationInfoEx { OperationDateTime = DateTime.Now, Title = "見積書", PageNum = 3, PrinterName = "LBP", Size = "A4", ExePath = "word.exe" });
                new UsbStorageManager().Add(new UsbOperationInfo(DateTime.Now, "コピー", "E:", @"E:\", "a.txt", "V", "P", "S1", "USB"));

                var today = DateTime.Now.Date;
                Assert.Equal("見積書", MonitorImporter.Instance.GetStorageLogList<PrintOperationInfoEx>(today, 10000, today.AddDays(1)).Single().Title);
                Assert.Empty(MonitorImporter.Instance.GetStorageLogList<PrintOperationInfoEx>(today.AddDays(1), 10000, today.AddDays(2)));
                var all = new List<PrintOperationInfoEx>();
                MonitorImporter.Instance.LogReadByPeriod(new DateTime(0), new DateTime(0), 10000, (PrintOperationInfoEx info) => { all.Add(info); return false; });
                Assert.Single(all);
                Assert.Equal("a.txt", MonitorImporter.Instance.GetStorageLogList<UsbOperationInfo>(today, 10000, today.AddDays(1)).Single().CopyToFileName);

                new UsbHistoryVM().DeleteAllLog(new ConfirmationMessage { Response = true });
                Assert.Empty(MonitorImporter.Instance.GetStorageLogList<UsbOperationInfo>(today, 10000, today.AddDays(1)));
            }
            finally
            {
                ManagerHelper.Instance.Stop();
            }
        }
    }
}
