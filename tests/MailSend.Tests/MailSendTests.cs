using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MimeKit;
using Xunit;

namespace MailSend.Tests
{
    /// <summary>
    /// Points the per-user folders (log folder, Google token cache) at a fresh temp folder before
    /// MailSend's static fields are built from them.
    /// </summary>
    public sealed class UserFolders : IDisposable
    {
        /// <summary>
        /// A Guid per fixture, so test runs never share token or log files.
        /// </summary>
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "mailsend-" + Guid.NewGuid().ToString("N"));

        public UserFolders()
        {
            Directory.CreateDirectory(Root);
            // Windows reads APPDATA, Mono maps the per-user folders to the XDG variables; all
            // three point at Root.
            foreach (var name in new[] { "APPDATA", "XDG_CONFIG_HOME", "XDG_DATA_HOME" })
                Environment.SetEnvironmentVariable(name, Root);
        }

        public void Dispose()
        {
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// The class fixture is built before the first test, so the variables are set before MailSend
    /// is first touched.
    /// </summary>
    public class MailSendTests : IClassFixture<UserFolders>
    {
        /// <summary>
        /// Return codes of MailSend.send that the tests expect.
        /// </summary>
        private const int PASS = 0, ERR = -1, TCP_ERR = -2, AUTH_ERR = -5;
        /// <summary>
        /// Non-ASCII text with CRLF line ends, sent as the CSV content.
        /// </summary>
        private const string Csv = "日付,操作\r\n2024/01/02,USB接続\r\n";
        private readonly StringBuilder log = new StringBuilder();
        private readonly UserFolders folders;

        public MailSendTests(UserFolders folders)
        {
            this.folders = folders;
        }

        private static SmtpInfo Info(int port)
        {
            return new SmtpInfo
            {
                userName = "送信者", userMailAddress = "sender@example.com", smtpHost = "127.0.0.1", smtpPort = port,
                subject = "日報", to = new List<string> { "to@example.com" }, cc = new List<string> { "cc@example.com" },
                bcc = new List<string> { "bcc@example.com" },
            };
        }

        private int Send(int type, string file, SmtpInfo info)
        {
            return MailSend.send(type, "<p>本文</p>", "本文\n.NET", file, info, s => log.Append(s));
        }

        /// <summary>
        /// The Bcc address is only in the envelope, and a body line that starts with a dot arrives whole.
        /// </summary>
        [Fact]
        public void MonthlyReportAttachesZipReadFromDisk()
        {
            var zip = Path.Combine(folders.Root, "report.zip");
            File.WriteAllBytes(zip, new byte[] { 0x50, 0x4b, 5, 6, 0, 1, 2, 3 });
            using (var server = new SmtpServer())
            {
                Assert.Equal(PASS, Send(2, zip, Info(server.Port)));
                var mail = server.Messages().Single();
                // Envelope recipients: Bcc is here but must not appear in the headers.
                Assert.Equal("to@example.com cc@example.com bcc@example.com", mail.Headers["X-Rcpt-To"]);
                Assert.Empty(mail.Bcc);
                Assert.Contains("\n.NET", mail.TextBody);
                var part = (MimePart)mail.Attachments.Single();
                Assert.Equal("AssetInformation.zip", part.FileName);
                var bytes = new MemoryStream();
                part.Content.DecodeTo(bytes);
                Assert.Equal(File.ReadAllBytes(zip), bytes.ToArray());
            }
        }

        [Fact]
        public void TestMailGoesToTheSendersOwnAddress()
        {
            using (var server = new SmtpServer())
            {
                Assert.Equal(PASS, Send(9, "", Info(server.Port)));
                var mail = server.Messages().Single();
                Assert.Equal("sender@example.com", mail.Headers["X-Rcpt-To"]);
                Assert.Equal(Properties.Resources.TestMailTitle, mail.Subject);
                Assert.Equal(Properties.Resources.TestMailContent, mail.TextBody.Trim());
            }
        }

        [Fact]
        public void SmtpAuthPassesWithTheRightPasswordAndFailsWithAWrongOne()
        {
            using (var server = new SmtpServer("user", "secret"))
            {
                var info = Info(server.Port);
                info.useSmtpAuth = true;
                info.smtpUserId = "user";
                info.smtpPwd = "secret";
                Assert.Equal(PASS, Send(0, "", info));
                info.smtpPwd = "wrong";
                Assert.Equal(AUTH_ERR, Send(0, "", info));
                // Only the first send, with the right password, is delivered.
                Assert.Single(server.Messages());
                // 535 is the SMTP reply for rejected authentication credentials.
                Assert.Contains(Properties.Resources.LogMessage_SmtpAuthDataNg + "535", log.ToString());
            }
        }

        /// <summary>
        /// A self-signed certificate for 127.0.0.1 (Debian's openssl), trusted through Mono's
        /// per-user store, which lies under the temp XDG_CONFIG_HOME.
        /// </summary>
        private string[] TrustedCertificate()
        {
            string cert = Path.Combine(folders.Root, "cert.pem"), key = Path.Combine(folders.Root, "key.pem");
            var trust = Path.Combine(folders.Root, ".mono", "new-certs", "Trust");
            // Made once per fixture folder; both theory cases reuse it.
            if (!File.Exists(cert))
            {
                Directory.CreateDirectory(trust);
                Openssl($"req -x509 -newkey rsa:2048 -nodes -keyout {key} -out {cert} -days 1 -subj /CN=127.0.0.1 -addext subjectAltName=IP:127.0.0.1");
                // Named by subject hash plus ".0", the form of an OpenSSL hashed certificate
                // folder.
                File.Copy(cert, Path.Combine(trust, Openssl($"x509 -hash -noout -in {cert}") + ".0"));
            }
            return new[] { cert, key };
        }

        private static string Openssl(string args)
        {
            var p = Process.Start(new ProcessStartInfo("openssl", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            var output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output.Trim();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SmtpsAndStartTlsSendWithAuthOverTls(bool smtps)
        {
            // Passed to smtp_server.py in this order: user, password, certificate, key, then
            // "smtps" only for implicit TLS.
            var args = new[] { "user", "secret" }.Concat(TrustedCertificate()).Concat(smtps ? new[] { "smtps" } : new string[0]);
            using (var server = new SmtpServer(args.ToArray()))
            {
                var info = Info(server.Port);
                // Exactly one of implicit TLS and STARTTLS is on.
                info.useSsl = smtps;
                info.useTls = !smtps;
                info.useSmtpAuth = true;
                info.smtpUserId = "user";
                info.smtpPwd = "secret";
                Assert.Equal(PASS, Send(0, Csv, info));
                Assert.Single(server.Messages());
                Assert.Contains(smtps ? Properties.Resources.LogMessage_UseSsl : Properties.Resources.LogMessage_UseTls, log.ToString());
            }
        }

        [Fact]
        public void PopBeforeSmtpLogsInToPopThenSends()
        {
            var pop = new TcpListener(IPAddress.Loopback, 0);
            pop.Start();
            var commands = new List<string>();
            var popServer = Task.Run(() =>
            {
                using (var client = pop.AcceptTcpClient())
                using (var reader = new StreamReader(client.GetStream()))
                using (var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
                {
                    writer.WriteLine("+OK POP3 ready");
                    // Answers +OK to every command until the client closes the connection.
                    for (string line; (line = reader.ReadLine()) != null; writer.WriteLine("+OK"))
                        commands.Add(line);
                }
            });
            using (var server = new SmtpServer())
            {
                var info = Info(server.Port);
                info.usePbs = true;
                info.popHost = "127.0.0.1";
                info.popPort = ((IPEndPoint)pop.LocalEndpoint).Port;
                info.smtpUserId = "user";
                info.smtpPwd = "secret";
                Assert.Equal(PASS, Send(0, "", info));
                // Commands is read only after the POP task has ended, so no thread still writes to
                // it.
                Assert.True(popServer.Wait(5000));
                Assert.Equal(new[] { "USER user", "PASS secret", "QUIT" }, commands);
                Assert.Single(server.Messages());
            }
            pop.Stop();
        }

        [Fact]
        public void NoServerListeningGivesTcpErr()
        {
            var watch = Stopwatch.StartNew();
            // FreePort returns a port just released, so the connection is refused.
            Assert.Equal(TCP_ERR, Send(0, Csv, Info(SmtpServer.FreePort())));
            // The refusal must surface quickly, not after a long timeout.
            Assert.True(watch.ElapsedMilliseconds < 30000);
        }

        [Fact]
        public void GmailIsNotUsedWithoutAStoredToken()
        {
            // Port 0 is never contacted; the temp folders hold no Google token.
            var info = Info(0);
            info.useGmailOAuth = true;
            Assert.Equal(ERR, Send(0, Csv, info));
            Assert.Contains("Google認証していないため", log.ToString());
        }
    }
}
