using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using ManagementServer;
using Newtonsoft.Json;
using Xunit;

namespace CommandsToAutoDailyServer.Tests
{
    public class CommandsTests : IDisposable
    {
        private readonly int port;
        private readonly Server server;

        private string Url
        {
            get { return $"http://127.0.0.1:{port}/akad/ClientConnection/"; }
        }

        public CommandsTests()
        {
            // Port 0 lets the OS pick a free loopback port; the listener is stopped at once so
            // Server can bind that port.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            // "acc1" is the only account the tests register with; "unknown" below is expected to
            // be refused with 3.
            server = new Server(port, new[] { "acc1" }, new string[0], null);
            server.Start();
        }

        public void Dispose()
        {
            server.Dispose();
        }

        [Fact]
        public void RegisteringReturnsANewKeyAndThePolicy()
        {
            string key, response, error;
            var log = new List<string>();
            Assert.Equal(0, Commands.Installing(Url, "acc1", false, log.Add, out key, out response, out error));

            var received = JsonConvert.DeserializeObject<adjson.ReceivedInfo>(response);
            Assert.Equal(0, received.flag);
            Assert.Equal(key, received.clientKey);
            Assert.Equal(0, received.policy.t0133);
            // 015 recognises this short answer by its regex.
            Assert.Matches(new Regex(@"""message"":""([^""]+)"".*?""policy"":\{""t0133"":([0-1]{1})\}"), response);
            // The new key must map to the registering account.
            lock (server.Clients) Assert.Equal("acc1", server.Clients[key].AccountId);
            Assert.NotEmpty(log);

            Assert.Equal(3, Commands.Installing(Url, "unknown", false, null, out key, out response, out error));
            // A refused registration gives an empty key, not null.
            Assert.Equal("", key);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void WithoutAServerACommandGivesNoAnswer()
        {
            // With the server gone, nothing listens on the port.
            server.Dispose();
            string key, response, error;
            // 017 shows -5 as "no response".
            Assert.Equal(-5, Commands.Installing(Url, "acc1", false, null, out key, out response, out error));
            Assert.NotEmpty(error);
            // The expiry re-check hands on the error text instead of an answer.
            Assert.Equal(Commands.NO_ANSWER, Commands.UpdatingPort(Url, "acc1", "k", false, DateTime.Now, () => false, out response));
            Assert.NotEmpty(response);
        }

        [Fact]
        public void AnAnswerThatIsNotJsonCannotBeRead()
        {
            // Frees the port for the HttpListener below.
            server.Dispose();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                // Answers one request with an HTML body and no JSON.
                listener.BeginGetContext(result =>
                {
                    var response = listener.EndGetContext(result).Response;
                    var body = Encoding.UTF8.GetBytes("<html>Service Unavailable</html>");
                    response.OutputStream.Write(body, 0, body.Length);
                    response.Close();
                }, null);
                string error;
                // 017 shows -6 as "answer could not be read".
                Assert.Equal(-6, Commands.Uninstalling(Url, "acc1", "k", false, null, out error));
            }
        }
    }
}
