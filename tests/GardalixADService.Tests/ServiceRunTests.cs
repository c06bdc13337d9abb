using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

// The service writes its log under the per-user settings folder, which is process-wide state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Gardalix.ADService.Tests
{
    /// <summary>
    /// Runs CALVETO.Service.exe under Mono as README starts it, with the per-user data folder
    /// (Mono reads XDG_DATA_HOME) pointed at a fresh temp folder.
    /// </summary>
    public class ServiceRunTests : IDisposable
    {
        private static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CALVETO.Service.exe");
        /// <summary>
        /// A Guid per test instance, so runs never share a log folder.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "calveto-service-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Restored in Dispose; if it was unset, null removes the variable again.
        /// </summary>
        private readonly string previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public ServiceRunTests()
        {
            Directory.CreateDirectory(root);
            // The child process inherits this, so the service log lands under root.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        private string LogPath
        {
            get { return Path.Combine(root, "Gardalix", "PasoLog", "Logs", "CALVETO.Service.log"); }
        }

        // Standard input is closed at once: the service starts, then stops at its end.
        private static int Run(string args, out string error)
        {
            var info = new ProcessStartInfo("mono", $"\"{Exe}\" {args}")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // Makes Mono accept backslashes and case differences in the paths the service uses.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(info))
            {
                // End of input is the service's signal to stop.
                process.StandardInput.Close();
                // Output is drained so the child never blocks on a full pipe.
                process.StandardOutput.ReadToEnd();
                error = process.StandardError.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                return process.ExitCode;
            }
        }

        [Fact]
        public void StartsChecksTheClientAndStopsAtEndOfInput()
        {
            string error;
            Assert.Equal(0, Run("", out error));

            string log = File.ReadAllText(LogPath);
            Assert.Contains("CALVETO.Service start", log);
            Assert.Contains("CALVETO.MainApp not running, no user session found", log);
            // The stop line must be the last line written.
            Assert.EndsWith("CALVETO.Service stop" + Environment.NewLine, log);

            // The parse of 014's GetAppVerDates on CALVETO.Service.log.
            string line = File.ReadAllLines(LogPath).Single(l => l.Contains("(Gardalix.ADService.Service.AppCheckProc:0)") && l.Contains("version:"));
            string version = Regex.Match(line, @"version:(.+)$", RegexOptions.IgnoreCase).Groups[1].Value;
            Assert.Equal(AssemblyName.GetAssemblyName(Exe).Version.ToString(), version);
            // Takes everything before the comma, three characters and " [": the timestamp without
            // its milliseconds.
            DateTime date = DateTime.Parse(Regex.Match(line, @"^(.+),... \[", RegexOptions.IgnoreCase).Groups[1].Value);
            Assert.InRange(date, DateTime.Now.AddMinutes(-5), DateTime.Now);
        }
    }
}
