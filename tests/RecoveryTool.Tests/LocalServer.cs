using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace RecoveryTool.Tests
{
    /// <summary>
    /// An HttpListener on 127.0.0.1 that passes every request to the handler until disposed.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public string Url { get; }
        public int Requests;

        public LocalServer(Action<HttpListenerContext> handler)
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)socket.LocalEndpoint).Port}/";
            socket.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch (Exception) { return; }
                    Interlocked.Increment(ref Requests);
                    handler(context);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
