using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;
using Ionic.Zip;
using Microsoft.CSharp;
using Xunit;

namespace RecoveryTool.Tests
{
    public class UpdateCheckTests : MachineTest
    {
        [Fact]
        public void TheUpdaterIsFetchedCheckedRunAndRecordedOncePerDay()
        {
            // File versions that disagree send the check to the download at once.
            var mainApp = Path.Combine(Install, "CALVETO.MainApp.exe");
            File.Copy(typeof(Constants).Assembly.Location, mainApp);
            File.Copy(typeof(ZipFile).Assembly.Location, Path.Combine(Install, "CALVETO.Common.dll"));

            // The updater records its arguments; Mono starts a managed exe without an exec bit.
            var served = Directory.CreateDirectory(Path.Combine(Root, "served")).FullName;
            var marker = Path.Combine(Root, "updater-ran.txt");
            var updater = Path.Combine(Root, "setup.exe");
            var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters { GenerateExecutable = true, OutputAssembly = updater },
                "class U { static void Main(string[] a) { System.IO.File.WriteAllText(@\"" + marker + "\", string.Join(\" \", a)); } }");
            Assert.Empty(compiled.Errors);
            var bytes = File.ReadAllBytes(updater);
            using (var zip = new ZipFile())
            {
                zip.Password = Constants.File.unzipPassword;
                zip.AddEntry("setup.exe", bytes);
                zip.Save(Path.Combine(served, "setup.exe.zip"));
            }
            var md5 = string.Concat(MD5.Create().ComputeHash(bytes).Select(b => b.ToString("x2")));
            Action<string> list = hash => File.WriteAllText(Path.Combine(served, "downloadList.txt"), $"setup.exe.zip,{hash},{bytes.Length},2.0.0");

            using (var server = new LocalServer(c =>
            {
                var path = Path.Combine(served, Path.GetFileName(c.Request.Url.AbsolutePath));
                if (c.Request.Url.AbsolutePath.StartsWith("/eye247/recovery/") && File.Exists(path))
                {
                    var content = File.ReadAllBytes(path);
                    c.Response.OutputStream.Write(content, 0, content.Length);
                }
                else
                {
                    c.Response.StatusCode = 404;
                }
            }))
            {
                SetRegistry("TestDownloadServer", server.Url);

                list(new string('0', 32));
                Assert.Equal(-1, new UpdateCheck.Function().Execute());
                Assert.False(File.Exists(marker));
                Assert.False(File.Exists(Constants.File.recoveryInfoFilePath));

                list(md5);
                Assert.Equal(0, new UpdateCheck.Function().Execute());
                Assert.Equal("/S /recovery", File.ReadAllText(marker));
                var info = XElement.Load(Constants.File.recoveryInfoFilePath);
                Assert.Equal(DateTime.Today, DateTime.Parse(info.Element("date").Value));
                Assert.Equal(FileVersionInfo.GetVersionInfo(mainApp).FileVersion, info.Element("version").Value);

                var requests = server.Requests;
                Assert.Equal(3, new UpdateCheck.Function().Execute());
                Assert.Equal(requests, server.Requests);
            }
        }
    }
}
