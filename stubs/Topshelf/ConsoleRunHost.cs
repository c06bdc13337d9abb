// Stand-in for Topshelf's console run (Topshelf is not served here): the service runs in the
// console until Ctrl+C or the end of standard input.
using System;
using System.Threading;
using Topshelf.HostConfigurators;

namespace Topshelf.Runtime
{
    public static class ConsoleRunHost
    {
        public static int Run(HostConfigurator host)
        {
            var stopRequested = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopRequested.Set();
            };
            var inputReader = new Thread(() =>
            {
                while (Console.In.Read() >= 0) { }
                stopRequested.Set();
            });
            inputReader.IsBackground = true;

            Action stop = host.StartService(host.ServiceName);
            Console.WriteLine("{0} is running. Press Ctrl+C or end the input to stop.", host.DisplayName ?? host.ServiceName);
            inputReader.Start();
            stopRequested.WaitOne();

            Console.WriteLine("{0} is stopping.", host.DisplayName ?? host.ServiceName);
            stop();
            return 0;
        }
    }
}
