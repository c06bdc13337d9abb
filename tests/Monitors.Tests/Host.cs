using System;
using System.IO;
using ADMonitorImporter;
using ADMonitorPlugIn.SpecificInterface;

namespace Monitors.Tests
{
    /// <summary>
    /// The host's part, as the client program does it. The stores are singletons that keep the
    /// settings folder they first see, so XDG_DATA_HOME points at one temp folder for all the
    /// tests (as tests/TalviRia.Tests/SettingFolder.cs does per test).
    /// </summary>
    public class Host : IDisposable
    {
        /// <summary>
        /// Client load (WMI) and power on/off (the System event log) stay off: neither runs here.
        /// </summary>
        public static readonly adjson.PolicyInfo Policy = new adjson.PolicyInfo
        {
            s0176 = 1, s0168 = 0,
            s0145 = 1, s0146 = 1, s0147 = 1, s0148 = new[] { " meibo ", "" }, s0149 = 1, s0165 = "txt, XLSX,pdf",
        };
        public static string Server = "127.0.0.1";
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "monitors-" + Guid.NewGuid().ToString("N"));
        private readonly string previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public Host()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Root);
            SetValues();
            DateTime powerChecked = DateTime.Now;
            MonitorImporter.Instance.GetMonitor<IRunningState>().SetParameter(() => Server);
            MonitorImporter.Instance.GetMonitor<IPowerOnOff>().SetParameter(() => powerChecked, t => powerChecked = t);
        }

        public static void SetValues()
        {
            var importer = MonitorImporter.Instance;
            importer.CooperateWithServer = true;
            importer.Message = m => { };
            importer.PerformanceLog = m => { };
            importer.TraceLog = m => { };
            importer.PolicyInfo = () => Policy;
        }

        public void Dispose()
        {
            MonitorImporter.Instance.Stop();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
