using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MimeKit;

namespace MailSend.Tests
{
    /// <summary>
    /// Debian's aiosmtpd on 127.0.0.1 and a free port, through smtp_server.py; every message it
    /// receives is a file in Folder. Stopped on Dispose.
    /// </summary>
    public sealed class SmtpServer : IDisposable
    {
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "smtp-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Picked before the script starts; the script is given it to bind.
        /// </summary>
        public int Port { get; } = FreePort();
        private readonly Process process;

        public SmtpServer(params string[] args)
        {
            Directory.CreateDirectory(Folder);
            var script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "smtp_server.py");
            // Each argument is quoted so paths with spaces stay one argument.
            var line = string.Join(" ", new[] { script, Port.ToString(), Folder }.Concat(args).Select(a => "\"" + a + "\""));
            process = Process.Start(new ProcessStartInfo("/usr/bin/python3", line)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            // Waits for the "ready" line so no test connects before the server listens; a null
            // line from an exited script also throws.
            if (process.StandardOutput.ReadLine() != "ready") throw new InvalidOperationException("smtp_server.py did not start");
        }

        public static int FreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        /// <summary>The received messages in order; each starts with an X-Rcpt-To header (envelope recipients).</summary>
        public List<MimeMessage> Messages()
        {
            // Length before name puts unpadded numbers in numeric order: 2.eml before 10.eml.
            return Directory.GetFiles(Folder, "*.eml").OrderBy(f => f.Length).ThenBy(f => f).Select(f => MimeMessage.Load(f)).ToList();
        }

        public void Dispose()
        {
            // Closing standard input asks the script to stop; it is killed if still running after
            // five seconds.
            process.StandardInput.Close();
            if (!process.WaitForExit(5000)) process.Kill();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
