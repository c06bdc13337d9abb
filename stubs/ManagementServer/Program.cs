// Stand-in for the management server (see Server.cs for the protocol): starts it from the
// command line and serves until the process is ended (Ctrl+C).
//   ManagementServer.exe <port> [--account ID]... [--demo-account ID]... [--ended-account ID]... [--policy FILE]
// --ended-account: the demo (of a --demo-account) or licence of that account has ended.
using System;
using System.Collections.Generic;
using System.Threading;

namespace ManagementServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            var accounts = new List<string>();
            var demoAccounts = new List<string>();
            var endedAccounts = new List<string>();
            string policyFile = null;
            bool valid = args.Length % 2 == 1 && int.TryParse(args[0], out port);
            for (int i = 1; valid && i < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--account": accounts.Add(args[i + 1]); break;
                    case "--demo-account": demoAccounts.Add(args[i + 1]); break;
                    case "--ended-account": endedAccounts.Add(args[i + 1]); break;
                    case "--policy": policyFile = args[i + 1]; break;
                    default: valid = false; break;
                }
            }
            if (!valid)
            {
                Console.Error.WriteLine("usage: ManagementServer.exe <port> [--account ID]... [--demo-account ID]... [--ended-account ID]... [--policy FILE]");
                return 2;
            }
            using (var server = new Server(port, accounts, demoAccounts, policyFile))
            {
                server.EndedAccounts.UnionWith(endedAccounts);
                server.Start();
                Console.WriteLine("listening on http://127.0.0.1:{0}/ (Ctrl+C ends)", port);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
