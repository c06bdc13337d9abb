// Hosts the monitor plug-ins as the client program does: sets the host values on MonitorImporter,
// hands each monitor its parameters, starts the monitors, lets them run, lists what the stores
// hold and stops them.
//   MonitorHost.exe [server host, default 127.0.0.1] [seconds, default 10]
using System;
using System.Threading;
using ADMonitorImporter;
using ADMonitorPlugIn.SpecificInterface;
using TalviRia;

namespace MonitorHost
{
    class Program
    {
        static void Main(string[] args)
        {
            string server = args.Length > 0 ? args[0] : "127.0.0.1";
            int seconds = args.Length > 1 ? int.Parse(args[1]) : 10;
            // Client load (WMI) and power on/off (the System event log) stay off: neither runs here.
            var policy = new adjson.PolicyInfo { s0176 = 1, s0168 = 0, s0145 = 1, s0146 = 1, s0149 = 1, s0165 = "txt,xlsx,pdf" };
            DateTime powerChecked = DateTime.Now;

            var importer = MonitorImporter.Instance;
            importer.CooperateWithServer = true;
            importer.Message = m => Console.WriteLine(m);
            importer.PerformanceLog = m => Console.WriteLine(m);
            importer.TraceLog = m => { };
            importer.PolicyInfo = () => policy;

            importer.GetMonitor<IRunningState>().SetParameter(() => server);
            importer.GetMonitor<IPowerOnOff>().SetParameter(() => powerChecked, t => powerChecked = t);
            importer.GetMonitor<IPrivateInfo>().SetParameter(60 * 60 * 1000, AutoDailyDevKit.GlobalParams.SettingFolderPath + "privateInfos.dat");

            importer.Start();
            Thread.Sleep(seconds * 1000);

            Console.WriteLine("Stores in " + AutoDailyDevKit.GlobalParams.SettingFolderPath);
            foreach (var info in importer.GetStorageLogList<RunningStateInfo>(new DateTime(0), -1))
            {
                Console.WriteLine("running state {0:yyyy/MM/dd HH:mm:ss} {1}", info.OperationDateTime, info.State);
            }
            foreach (var info in importer.GetStorageLogList<PowerOnOffInfo>(new DateTime(0), -1))
            {
                Console.WriteLine("power on/off {0:yyyy/MM/dd HH:mm:ss} {1}", info.OperationDateTime, info.Type);
            }
            foreach (var info in importer.GetStorageLogList<UsbOperationInfo>(new DateTime(0), -1))
            {
                Console.WriteLine("USB {0:yyyy/MM/dd HH:mm:ss} {1} {2} {3}", info.OperationDateTime, info.Type, info.DriveLetter, info.CopyToFileName);
            }
            foreach (var info in importer.GetStorageLogList<PrintOperationInfoEx>(new DateTime(0), -1))
            {
                Console.WriteLine("print {0:yyyy/MM/dd HH:mm:ss} {1} {2} pages", info.OperationDateTime, info.Title, info.PageNum);
            }

            importer.Stop();
        }
    }
}
