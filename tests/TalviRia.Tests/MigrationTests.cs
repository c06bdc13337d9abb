using System;
using System.IO;
using System.Linq;
using TalviRia.StorageManager;
using Xunit;

namespace TalviRia.Tests
{
    public class MigrationTests : SettingFolder
    {
        [Fact]
        public void LegacyCsvLogsMoveIntoSqlite()
        {
            File.WriteAllLines(GlobalParams.PowerOnOffLogFilePath, new[] { "2026/12/01 08:00:00,1,0", "2026/12/01 18:30:00,0,0", "broken line" });
            File.WriteAllLines(GlobalParams.RunningStateLogFilePath, new[] { "2026/12/02 09:00:00,1,0" });
            File.WriteAllLines(GlobalParams.FileOperationLogFilePath, new[]
            {
                "2026/12/03 10:00:00,\"a.docx\",\"C:\\work\\a.docx\",1200,\"\",\"\",1,2026/12/01 10:00:00,2026/12/02 10:00:00,2026/12/03 10:00:00,0",
            });

            var power = new PowerOnOffStorageManager();
            power.ImportCsv();
            var running = new RunningStateStorageManager();
            running.ImportCsv();
            var files = new FileOperationStorageManager();
            files.ImportCsv();

            Assert.Equal(new[] { 1, 0 }, power.GetLogList(-1).Select(i => i.Type));
            Assert.Equal(1, running.GetLogList(-1).Single().State);
            var file = files.GetLogList(-1).Single();
            Assert.Equal(@"C:\work\a.docx", file.FilePath);
            Assert.Equal(1200, file.FileSize);

            Assert.False(File.Exists(GlobalParams.PowerOnOffLogFilePath));
            Assert.True(File.Exists(GlobalParams.PowerOnOffLogFilePath + ".bk"));
        }

        [Fact]
        public void LegacyUsbDatFolderMovesIntoSqlite()
        {
            Directory.CreateDirectory(GlobalParams.UsbOperationFolderPath);
            File.WriteAllLines(Path.Combine(GlobalParams.UsbOperationFolderPath, "20261201.dat"), new[]
            {
                "2026/12/01 10:00:00,1,E:,,,Vendor,Stick,SN1,USB Stick",
                "2026/12/01 10:05:00,2,E:,C:\\dst,a.txt,Vendor,Stick,SN1",
            });
            File.WriteAllLines(Path.Combine(GlobalParams.UsbOperationFolderPath, "20261202.dat"), new[] { "2026/12/02 11:00:00,1,F:,,,Other,Disk,SN2," });

            var store = new UsbStorageManager();
            store.ImportDat().Wait();

            var rows = store.GetLogList(-1).ToList();
            Assert.Equal(new[] { "SN1", "SN1", "SN2" }, rows.Select(i => i.SerialName));
            Assert.Equal("a.txt", rows[1].CopyToFileName);
            Assert.False(Directory.Exists(GlobalParams.UsbOperationFolderPath));
            Assert.True(File.Exists(AutoDailyDevKit.GlobalParams.SettingFolderPath + "usbOperationLog.zip"));
        }
    }
}
