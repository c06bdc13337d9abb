using System;
using System.IO;
using System.Linq;
using System.Text;
using AutoDaily.LogReaderWriter;
using AutoDaily.ViewModels;
using Livet.Messaging;
using Livet.Messaging.IO;
using Xunit;

namespace AutoDaily.Tests
{
    /// <summary>
    /// The searches of the print and USB history show their 10,000-row notice with MessageBox in the same
    /// method, so they do not run here; the list is filled as they fill it.
    /// </summary>
    public class HistoryTests : SettingFolder
    {
        private string Csv
        {
            get { return Path.Combine(GlobalParams.SettingFolderPath, "export.csv"); }
        }

        private string[] Export(Action<SavingFileSelectionMessage> csvExport)
        {
            csvExport(new SavingFileSelectionMessage { Response = null });
            Assert.False(File.Exists(Csv));
            csvExport(new SavingFileSelectionMessage { Response = new[] { Csv } });
            return File.ReadAllLines(Csv, Encoding.GetEncoding("shift_jis"));
        }

        [Fact]
        public void MailHistoryListsTheLogExportsItAndDeletesItOnlyWhenConfirmed()
        {
            MailLogReaderWriter.Write(new DateTime(2024, 6, 10, 18, 0, 0), EnumReportType.DAILY, "送信しました");
            MailLogReaderWriter.Write(new DateTime(2024, 6, 15, 18, 0, 0), EnumReportType.WEEKLY, "失敗, (-2)");
            var vm = new MailHistoryVM();
            Assert.Equal(2, vm.ItemInfos.Count);

            Assert.Equal(new[] { "処理日時,種類,メッセージ", "2024/06/10 18:00:00,日報,\"送信しました\"", "2024/06/15 18:00:00,週報,\"失敗, (-2)\"" }, Export(vm.CsvExport));

            vm.DeleteAllLog(new ConfirmationMessage { Response = false });
            Assert.True(File.Exists(GlobalParams.MailLogFilePath));
            vm.DeleteAllLog(new ConfirmationMessage { Response = true });
            Assert.Empty(vm.ItemInfos);
            Assert.False(File.Exists(GlobalParams.MailLogFilePath));
        }

        [Fact]
        public void PrintHistoryExportsNineColumnsAndDeleteAllRemovesTheStore()
        {
            var vm = new PrinterHistoryVM();
            dynamic row = new ItemInfo();
            row.PrintDateTime = "2024/06/10 09:00:00"; row.DocumentName = "見積書"; row.PageNum = 3; row.Watermark = true;
            row.PrinterName = "LBP"; row.PaperSize = "A4"; row.ColorPrint = false; row.BothSidePrint = true; row.AppName = "word.exe";
            vm.ItemInfos.Add(row);

            var lines = Export(vm.CsvExport);
            Assert.Equal(string.Join(",", GlobalParams.PRINTER_LOG_TITLE_ARRAY), lines[0]);
            Assert.Equal("2024/06/10 09:00:00,\"見積書\",3,有効,\"LBP\",\"A4\",モノクロ,両面,\"word.exe\"", lines[1]);

            File.WriteAllText(GlobalParams.PrinterStoragePath, "");
            vm.DeleteAllLog(new ConfirmationMessage { Response = true });
            Assert.Empty(vm.ItemInfos);
            Assert.False(File.Exists(GlobalParams.PrinterStoragePath));
            Assert.Equal(0, vm.PrintNum);
            Assert.Equal(6, vm.DataPeriod);
        }

        [Fact]
        public void UsbHistoryExportsEightColumnsAndDeleteAllRemovesTheLogFolder()
        {
            var vm = new UsbHistoryVM();
            dynamic row = new ItemInfo();
            row.UsbOperationDateTime = "2024/06/10 09:00:00"; row.UsbOperationType = "コピー"; row.DriveLetter = "E:"; row.FileName = "a.txt";
            row.VendorName = "V"; row.ProductName = "P"; row.SerialNum = "S1"; row.Description = "USB";
            vm.ItemInfos.Add(row);

            Assert.Equal("2024/06/10 09:00:00,コピー,E:,\"a.txt\",\"V\",\"P\",\"S1\",\"USB\"", Export(vm.CsvExport)[1]);

            Directory.CreateDirectory(GlobalParams.UsbOperationFolderPath);
            vm.DeleteAllLog(new ConfirmationMessage { Response = true });
            Assert.Empty(vm.ItemInfos);
            Assert.False(Directory.Exists(GlobalParams.UsbOperationFolderPath));
        }
    }
}
