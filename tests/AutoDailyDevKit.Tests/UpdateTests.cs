using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Ionic.Zip;
using Xunit;

namespace AutoDailyDevKit.Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// Serves the given files from http://127.0.0.1:port/ until disposed.
        /// </summary>
        private sealed class FileServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            public string Url { get; }

            public FileServer(string folder)
            {
                // Port 0 lets the OS pick a free port. The socket is stopped so HttpListener can
                // bind that port.
                var socket = new TcpListener(IPAddress.Loopback, 0);
                socket.Start();
                var port = ((IPEndPoint)socket.LocalEndpoint).Port;
                socket.Stop();
                // HttpListener prefixes must end in '/'.
                Url = $"http://127.0.0.1:{port}/";
                listener.Prefixes.Add(Url);
                listener.Start();
                new Thread(() =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext context;
                        // Close makes GetContext throw, which ends this thread.
                        try { context = listener.GetContext(); } catch (Exception) { return; }
                        // The request path maps straight onto a file in the folder.
                        var path = Path.Combine(folder, context.Request.Url.AbsolutePath.TrimStart('/'));
                        if (File.Exists(path))
                        {
                            var bytes = File.ReadAllBytes(path);
                            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        }
                        else
                        {
                            context.Response.StatusCode = 404;
                        }
                        // Closing sends the response. Without it the client would wait.
                        context.Response.Close();
                    }
                }) { IsBackground = true }.Start();
            }

            public void Dispose()
            {
                listener.Close();
            }
        }

        [Fact]
        public void UpdateZipIsDownloadedExtractedAndHashChecked()
        {
            using (var served = new TempFolder())
            using (var download = new TempFolder())
            using (var server = new FileServer(served.Path))
            {
                var setup = Encoding.UTF8.GetBytes("setup program 2.8.14");
                using (var zip = new ZipFile())
                {
                    // The zip is encrypted with UpdatePassword, the password DownloadProc extracts
                    // with.
                    zip.Password = GlobalParams.UpdatePassword;
                    zip.AddEntry("setup", setup);
                    zip.Save(served.File("setup.zip"));
                }
                string hash;
                using (var md5 = MD5.Create())
                {
                    // The hash is MD5 of the extracted setup, not of the zip, in upper-case hex
                    // without dashes.
                    hash = BitConverter.ToString(md5.ComputeHash(setup)).Replace("-", "");
                }
                // One line holds the file name, hash, size and version, comma-separated.
                File.WriteAllText(served.File("downloadList.txt"), $"setup.zip,{hash},{setup.Length},2.8.14");

                DownloadListInfo info;
                Assert.True(CommonFunc.GetInfoFromDownloadList(server.Url + "downloadList.txt", out info));
                Assert.Equal("2.8.14", info.Version);
                Assert.Equal(setup.Length, info.FileSize);

                string setupFilePath;
                Assert.Equal(0, CommonFunc.DownloadProc(info, download.Path, server.Url, out setupFilePath));
                Assert.Equal(setup, File.ReadAllBytes(setupFilePath));

                info.Hash = hash.ToLowerInvariant();
                // A lower-case hash does not match, so the check is case-sensitive and gives -5.
                Assert.Equal(-5, CommonFunc.DownloadProc(info, download.Path, server.Url, out setupFilePath));
                info.FileName = "missing.zip";
                // A file the server does not have gives -1.
                Assert.Equal(-1, CommonFunc.DownloadProc(info, download.Path, server.Url, out setupFilePath));
                // A download list that is not on the server gives false.
                Assert.False(CommonFunc.GetInfoFromDownloadList(server.Url + "setup.zip.txt", out info));
            }
        }
    }
}
