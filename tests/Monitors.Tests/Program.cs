using System;
using ADMonitorImporter;
using ADMonitorPlugIn.SpecificInterface;

namespace Monitors.Tests
{
    public static class Program
    {
        /// <summary>
        /// The personal-information scan of the policy (GetPrivateInfoProc) covers the user's
        /// profile folder, which Mono reads once at start, so the test runs it here, in a child
        /// process started with HOME set to the folder it fills. Writes the result to args[0].
        /// </summary>
        public static int Main(string[] args)
        {
            Host.SetValues();
            var privateInfo = MonitorImporter.Instance.GetMonitor<IPrivateInfo>();
            privateInfo.SetParameter(60 * 1000, args[0]);
            privateInfo.GetPrivateInfoProc();
            return 0;
        }
    }
}
