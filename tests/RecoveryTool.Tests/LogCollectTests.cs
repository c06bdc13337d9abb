using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Text.RegularExpressions;
using AutoDailyDevKit;
using Ionic.Zip;
using Xunit;

namespace RecoveryTool.Tests
{
    public class LogCollectTests : MachineTest
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding("iso-8859-1");

        // Lays out files where the tool looks; returns the archive path Process.Execute builds.
        private static string LayOut()
        {
            var logs = Directory.CreateDirectory(Path.Combine(Local, "Gardalix", "PasoLog", "Logs")).FullName;
            File.WriteAllText(Path.Combine(logs, "MailSendLog.log"), "mail");
            File.WriteAllText(Path.Combine(logs, "Pasolog.log.1"), "rotated");
            File.WriteAllText(Path.Combine(logs, "CALVETO.Service.log"), "service");
            File.WriteAllText(Path.Combine(Local, "Gardalix", "PasoLog", "UserStorage.sqlite"), "db");
            File.WriteAllText(Path.Combine(FltSettingFileIO.DATA_DIR, "deviceconf.dat"), "conf");
            return string.Format(@"{0}\Logs_acc-01_CK-42_20240102030405.zip", Constants.Application.RecoveryFolderPath());
        }

        // The work Process.Execute hands to its progress dialog, without the dialog.
        private static void Run(string archive, string folder)
        {
            try
            {
                typeof(LogCollect.Process).GetMethod("MainAction", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new LogCollect.Process(), new object[] { archive, folder });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private static string Read(ZipFile zip, string name)
        {
            var stream = new MemoryStream();
            zip[name].ExtractWithPassword(stream, Constants.File.zipPassword);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        [Fact]
        public void LogsAreZippedWithThePasswordIntoTheChosenFolder()
        {
            var archive = LayOut();
            var chosen = Directory.CreateDirectory(Path.Combine(Root, "chosen")).FullName;

            Run(archive, chosen);

            Assert.Empty(Directory.GetFiles(Path.Combine(Install, "Recovery")));
            using (var zip = ZipFile.Read(Path.Combine(chosen, "Logs_acc-01_CK-42_20240102030405.zip")))
            {
                var names = zip.EntryFileNames.OrderBy(n => n).ToList();
                var dump = "WorkSmart_Registry_" + DateTime.Now.ToString("yyyyMMdd") + ".txt";
                Assert.Equal(new[] { "CALVETO.DevCtl/", "CALVETO.DevCtl/deviceconf.dat", "CALVETO.Service.log", "MailSendLog.log", "Pasolog.log.1", "UserStorage.sqlite", dump }, names);
                Assert.Equal("rotated", Read(zip, "Pasolog.log.1"));
                Assert.Contains("accountId=acc-01", Read(zip, dump));
                Assert.Throws<BadPasswordException>(() => zip["MailSendLog.log"].Extract(new MemoryStream()));
            }
        }

        [Fact]
        public void LogsArePostedWithTheFourFieldsAndARefusalGivesTheUploadMessage()
        {
            var archive = LayOut();
            var status = 200;
            string body = null, contentType = null;
            using (var server = new LocalServer(c =>
            {
                contentType = c.Request.ContentType;
                body = new StreamReader(c.Request.InputStream, Latin1).ReadToEnd();
                c.Response.StatusCode = status;
            }))
            {
                SetRegistry("TestUploadServer", server.Url + "eye247/ClientConnection/postLog");

                Run(archive, null);

                Assert.False(File.Exists(archive));
                var fields = new Dictionary<string, string>();
                var boundary = "--" + Regex.Match(contentType, "boundary=\"?([^\";]+)").Groups[1].Value;
                foreach (var part in body.Split(new[] { boundary }, StringSplitOptions.None).Where(p => p.Contains("\r\n\r\n")))
                {
                    var at = part.IndexOf("\r\n\r\n");
                    fields[Regex.Match(part.Substring(0, at), "name=\"?(\\w+)").Groups[1].Value] = part.Substring(at + 4, part.Length - at - 6);
                }
                Assert.Equal("acc-01", fields["accountId"]);
                Assert.Equal("CK-42", fields["clientKey"]);
                var time = DateTime.ParseExact(fields["dateTime"], "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                Assert.Equal(Utilities.Authentication.GetAuthKey(time, "acc-01"), fields["authKey"]);
                using (var zip = ZipFile.Read(new MemoryStream(Latin1.GetBytes(fields["upfile"]))))
                {
                    Assert.Equal("mail", Read(zip, "MailSendLog.log"));
                }

                status = 500;
                var refused = Assert.Throws<RecoveryToolException>(() => Run(archive, null));
                Assert.Equal(string.Format(Properties.Resources.LogCollectErrorUpload, 500), refused.Message);
                Assert.True(File.Exists(archive));
            }
        }
    }
}
