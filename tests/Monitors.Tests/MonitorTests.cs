using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ADMonitorImporter;
using ADMonitorPlugIn.SpecificInterface;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using TalviRia;
using TalviRia.Monitor;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace Monitors.Tests
{
    public class MonitorTests : IClassFixture<Host>
    {
        private static MonitorImporter Importer
        {
            get { return MonitorImporter.Instance; }
        }

        private static T WaitFor<T>(Func<T> read, Func<T, bool> done)
        {
            var value = read();
            // At most 200 polls of 100 ms, about 20 seconds; the last value is returned even when
            // not done, so the assertion shows it.
            for (int i = 0; i < 200 && !done(value); i++)
            {
                Thread.Sleep(100);
                value = read();
            }
            return value;
        }

        private static List<DateTime> Times<T>() where T : AutoDailyDevKit.IStorageTable
        {
            // Reads from the earliest DateTime on.
            return Importer.GetStorageLogList<T>(new DateTime(0), -1).Select(i => i.OperationDateTime).ToList();
        }

        /// <summary>
        /// The logs of the versions before SQLite, one entry a day at 10:00; Start moves them in
        /// (the USB .dat folder on a background thread).
        /// </summary>
        private static void StartWithLegacyLogs(params DateTime[] days)
        {
            Directory.CreateDirectory(GlobalParams.UsbOperationFolderPath);
            // Invariant culture keeps "/" and 24-hour time whatever the current culture.
            foreach (var time in days.Select(day => day.AddHours(10).ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)))
            {
                File.AppendAllText(GlobalParams.PowerOnOffLogFilePath, time + ",1,0\n");
                File.AppendAllText(GlobalParams.RunningStateLogFilePath, time + ",1,0\n");
                File.AppendAllText(AutoDailyDevKit.GlobalParams.SettingFolderPath + "printOperationLog.csv", time + ",\"A4\",\"report.docx\",3,\"Printer1\",True,False,\"C:\\app.exe\"\n");
                // The file name is the yyyyMMdd part of the time.
                File.WriteAllText(Path.Combine(GlobalParams.UsbOperationFolderPath, time.Substring(0, 10).Replace("/", "") + ".dat"), time + ",1,E:,,,Vendor,Stick,SN1,USB Stick\n");
            }
            Importer.Start();
            // The background move removes the folder when it is done.
            WaitFor(() => Directory.Exists(GlobalParams.UsbOperationFolderPath), exists => !exists);
        }

        [Fact]
        public void RunningStateRecordsWhetherTheServerAnswers()
        {
            // One second back so a row stamped in the same second still counts.
            var start = DateTime.Now.AddSeconds(-1);
            Host.Server = "127.0.0.1";
            Importer.Stop();
            Importer.Start();
            Assert.Equal(1, WaitFor(() => Importer.GetStorageLogList<RunningStateInfo>(start, -1), rows => rows.Any()).Last().State);

            Importer.Stop();
            // The ".invalid" top-level domain never resolves, so state 2 is expected.
            Host.Server = "nosuchhost.invalid";
            Importer.Start();
            Assert.Contains(WaitFor(() => Importer.GetStorageLogList<RunningStateInfo>(start, -1), rows => rows.Any(i => i.State == 2)), i => i.State == 2);
            Importer.Stop();
        }

        [Fact]
        public void DeletePrunesTheOldRowsOfEachStore()
        {
            var today = DateTime.Today;
            // Range(11, 10) gives 11 to 20 days back, plus today.
            StartWithLegacyLogs(Enumerable.Range(11, 10).Select(i => today.AddDays(-i)).Concat(new[] { today }).ToArray());
            Assert.Equal("SN1", Importer.GetStorageLogList<UsbOperationInfo>(today, -1, today.AddDays(1)).Single().SerialName);
            var print = Importer.GetStorageLogList<PrintOperationInfoEx>(today, 10, today.AddDays(1)).Single();
            Assert.Equal("report.docx", print.Title);
            Assert.Equal(3, print.PageNum);
            Assert.True(print.Color);

            // Power on/off prunes only while its monitoring is on in the policy.
            Host.Policy.s0168 = 1;
            Importer.Delete();
            // Reset because Policy is shared by every test.
            Host.Policy.s0168 = 0;
            foreach (var times in new[] { Times<PowerOnOffInfo>(), Times<RunningStateInfo>(), Times<UsbOperationInfo>(), Times<PrintOperationInfoEx>() })
            {
                // The row 20 days back must be pruned and today's kept, in each of the four
                // stores.
                Assert.DoesNotContain(today.AddDays(-20).AddHours(10), times);
                Assert.Contains(today.AddHours(10), times);
            }
        }

        [Fact]
        public void UsbReadWithALimitKeepsTheRowsOfTheDaysItDoesNotReach()
        {
            // A fixed past day keeps these rows apart from today's rows of other tests.
            var first = new DateTime(2001, 2, 1);
            var store = NorlaDor.Singleton<TalviRia.StorageManager.UsbStorageManager>.Instance;
            store.Start();
            // A row already in the store for the second day.
            store.Add(new UsbOperationInfo { OperationDateTime = first.AddDays(1).AddHours(9) });
            Directory.CreateDirectory(GlobalParams.UsbOperationFolderPath);
            // Two rows in the first day's file, one in the second's.
            foreach (var day in new[] { first, first, first.AddDays(1) })
            {
                File.AppendAllText(Path.Combine(GlobalParams.UsbOperationFolderPath, day.ToString("yyyyMMdd") + ".dat"), day.AddHours(10).ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + ",1,E:,,,Vendor,Stick,SN1,USB Stick\n");
            }
            int read = 0;
            // Limit 1 and a callback that returns false: only one row is read.
            store.Read(new DateTime(0), new DateTime(0), 1, (IEnumerable<UsbOperationInfo> infos) => { read += infos.Count(); return false; });
            // Removed so a later Start does not move these files in.
            Directory.Delete(GlobalParams.UsbOperationFolderPath, true);
            Assert.Equal(1, read);
            // The second day was never reached, so its existing row must stay.
            Assert.Contains(first.AddDays(1).AddHours(9), Times<UsbOperationInfo>());
        }

        [Fact]
        public void PersonalInformationScanFindsEachFile()
        {
            var folder = Path.Combine(Host.Root, "scan");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "meibo.txt"), "123456789018 佐藤 東京都");
            using (var document = SpreadsheetDocument.Create(Path.Combine(folder, "list.xlsx"), SpreadsheetDocumentType.Workbook))
            {
                var workbook = document.AddWorkbookPart();
                // A chart sheet before the data sheet: the sheets after it are read as well.
                var chart = workbook.AddNewPart<ChartsheetPart>();
                var drawing = chart.AddNewPart<DrawingsPart>();
                drawing.WorksheetDrawing = new DocumentFormat.OpenXml.Drawing.Spreadsheet.WorksheetDrawing();
                chart.Chartsheet = new Chartsheet(new ChartSheetViews(new ChartSheetView { WorkbookViewId = 0U }), new Drawing { Id = chart.GetIdOfPart(drawing) });
                var sheet = workbook.AddNewPart<WorksheetPart>();
                sheet.Worksheet = new Worksheet(new SheetData(new Row(new[] { "987654321093", "鈴木", "大阪府" }.Select(text => new Cell { DataType = CellValues.String, CellValue = new CellValue(text) }))));
                workbook.Workbook = new Workbook(new Sheets(new Sheet { Id = workbook.GetIdOfPart(chart), SheetId = 1, Name = "chart" }, new Sheet { Id = workbook.GetIdOfPart(sheet), SheetId = 2, Name = "s" }));
            }
            var pdf = new PdfDocumentBuilder();
            // Expected back masked to its last six digits: ******333446.
            pdf.AddPage(PageSize.A4).AddText("111222333446", 12, new PdfPoint(50, 700), pdf.AddStandard14Font(Standard14Font.Helvetica));
            File.WriteAllBytes(Path.Combine(folder, "scan.pdf"), pdf.Build());

            var resultPath = Path.Combine(Host.Root, "privateInfos.dat");
            var program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Monitors.Tests.exe");
            // A child process with HOME set to the scan folder; its results are read back from
            // resultPath.
            var start = new ProcessStartInfo("mono", $"\"{program}\" \"{resultPath}\"") { UseShellExecute = false };
            start.EnvironmentVariables["HOME"] = folder;
            using (var child = Process.Start(start))
            {
                child.WaitForExit();
                Assert.Equal(0, child.ExitCode);
            }
            var found = AutoDailyDevKit.CommonFunc.DeserializeByPassword(new List<PrivateInfo>(), resultPath);
            Assert.Contains(found, i => i.FileName == "meibo.txt" && i.Keyword == "東京都");
            Assert.Contains(found, i => i.FileName == "list.xlsx" && i.Keyword == "鈴木");
            Assert.Contains(found, i => i.FileName == "scan.pdf" && i.Keyword == "******333446");
            // The policy's " meibo " matches as a file name with its spaces dropped, and its empty
            // entry matches nothing.
            Assert.Contains(found, i => i.DetectType == 2 && i.Keyword == "meibo");

            // Extension case differs from the file names on purpose.
            var scanSetting = new GetInfoApi.ScanSetting { DoThresholdScan = true, ThresholdNum = 1, DoFileNameScan = true, FileNames = new[] { "meibo" }, ScanExtensions = { "TXT", "Xlsx", "pdf" }, ScanDirectories = new[] { folder } };
            var manager = (PrivateInfoManager)Importer.GetMonitor<IPrivateInfo>();
            int files = 0;
            // First() stops after the first result, so only one file is visited; the callback
            // never returns true.
            manager.GetPrivateInfo(scanSetting, () => ++files < 0).First();
            Assert.Equal(1, files);
            // Without that stop, the count matches the child's scan.
            Assert.Equal(found.Count, manager.GetPrivateInfo(scanSetting, () => false).Count());
        }
    }
}
