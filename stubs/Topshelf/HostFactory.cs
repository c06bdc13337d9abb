// Stand-in for Topshelf's HostFactory (Topshelf is not served here): runs the configured
// service in the console. Registering a Windows service is not available here.
using System;
using System.Linq;
using Topshelf.HostConfigurators;
using Topshelf.Runtime;

namespace Topshelf
{
    public static class HostFactory
    {
        private static readonly string[] ServiceVerbs = { "install", "uninstall", "start", "stop" };

        /// <summary>
        /// Configures the host, then runs the service until Ctrl+C or the end of standard input.
        /// The service verbs are refused with a non-zero exit code, which is also set as the
        /// process exit code.
        /// </summary>
        public static int Run(Action<HostConfigurator> configure)
        {
            var host = new HostConfigurator();
            configure(host);

            string verb = Environment.GetCommandLineArgs().Skip(1).FirstOrDefault();
            int exitCode;
            if (verb != null && ServiceVerbs.Contains(verb.ToLowerInvariant()))
            {
                Console.Error.WriteLine("{0}: registering a Windows service is not available here; '{1}' was not done.", host.ServiceName, verb);
                exitCode = 1;
            }
            else
            {
                exitCode = ConsoleRunHost.Run(host);
            }
            Environment.ExitCode = exitCode;
            return exitCode;
        }
    }
}
