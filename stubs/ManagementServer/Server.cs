// Stand-in for the management server that the client's server commands
// (010 CommandsToAutoDailyServer.Commands) talk to. State is kept in memory only.
//
// Protocol: HTTP on 127.0.0.1:<port>. POST .../ClientConnection/<command>, body
// application/x-www-form-urlencoded (UTF-8). Every request carries accountId, clientKey,
// dateTime (yyyyMMddHHmmss) and authKey (AutoDailyDevKit.CommonFunc.GetAuthKey(dateTime, accountId)).
//   installing     cloud, hostName              registers a client and issues a new clientKey
//   uninstalling   cloud                        forgets the client
//   updatingPort   cloud, licenseDateTime       demo/licence expiry re-check: always refused
//   updateMsgFlag  msgId                        marks the admin message read for the client
//   sendWifiInfo   cloud, wifiInfo (JSON array) keeps the Wi-Fi reports for the client
// Answer: 200, application/json, {"flag":N,"message":"..."}. installing adds "clientKey" and
// "policy" (the JSON of the --policy file, else {"t0133":0}): the adjson.ReceivedInfo shape.
// flag: 0 done; 1 invalid access (unknown command, no dateTime, bad msgId or wifiInfo);
// 2 invalid auth key; 3 invalid account (not configured); 4 client info (clientKey not registered
// for the account); 5 policy (policy file unreadable); 7 demo expired (updatingPort, demo account);
// 8 licence expired (updatingPort, other accounts). 6 (licence count) is never given: no count is kept.
// An account in EndedAccounts (its demo or licence has ended) gets the 7 or 8 for every command.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using AutoDailyDevKit;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ManagementServer
{
    public class Server : IDisposable
    {
        public class Client
        {
            public string AccountId;
            public string HostName;
            public List<JObject> WifiReports = new List<JObject>();
            public HashSet<long> ReadMessages = new HashSet<long>();
        }

        private static readonly string[] CommandNames = { "installing", "uninstalling", "updatingPort", "updateMsgFlag", "sendWifiInfo" };

        private readonly HttpListener listener = new HttpListener();
        private readonly HashSet<string> accounts;
        private readonly HashSet<string> demoAccounts;
        private readonly string policyFile;

        /// <summary>
        /// Registered clients by client key. Lock it to read while the server runs.
        /// </summary>
        public readonly Dictionary<string, Client> Clients = new Dictionary<string, Client>();

        /// <summary>
        /// Accounts whose demo (a demo account) or licence has ended. Lock Clients to change it while the server runs.
        /// </summary>
        public readonly HashSet<string> EndedAccounts = new HashSet<string>();

        public Server(int port, IEnumerable<string> accounts, IEnumerable<string> demoAccounts, string policyFile)
        {
            this.accounts = new HashSet<string>(accounts);
            this.demoAccounts = new HashSet<string>(demoAccounts);
            this.policyFile = policyFile;
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch (Exception) { return; }
                    Answer(context);
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Answer(HttpListenerContext context)
        {
            var form = new Dictionary<string, string>();
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                foreach (var pair in reader.ReadToEnd().Split('&').Select(i => i.Split(new[] { '=' }, 2)).Where(i => i.Length == 2))
                {
                    form[Uri.UnescapeDataString(pair[0])] = Uri.UnescapeDataString(pair[1].Replace('+', ' '));
                }
            }
            string command = context.Request.Url.Segments.Last();
            JObject answer;
            lock (Clients)
            {
                answer = Handle(command, form);
            }
            Console.WriteLine("{0} {1} {2}: {3}", DateTime.Now.ToString("HH:mm:ss"), command, Field(form, "accountId"), answer["flag"]);
            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private JObject Handle(string command, Dictionary<string, string> form)
        {
            string accountId = Field(form, "accountId");
            DateTime dateTime;
            if (!CommandNames.Contains(command) || !DateTime.TryParseExact(Field(form, "dateTime"),
                GlobalParams.DATE_TIME_FORMAT2, new CultureInfo("en-US"), DateTimeStyles.None, out dateTime))
                return Result(1, "invalid access");
            if (!accounts.Contains(accountId) && !demoAccounts.Contains(accountId))
                return Result(3, "invalid account");
            if (Field(form, "authKey") != CommonFunc.GetAuthKey(dateTime, accountId))
                return Result(2, "invalid auth key");
            // The stand-in grants no licence: the re-check never lets a client leave its expired state.
            if (command == "updatingPort" || EndedAccounts.Contains(accountId))
                return demoAccounts.Contains(accountId) ? Result(7, "demo period expired") : Result(8, "licence period expired");

            if (command == "installing")
            {
                JToken policy;
                try
                {
                    policy = JToken.Parse(policyFile == null ? "{\"t0133\":0}" : File.ReadAllText(policyFile));
                }
                catch (Exception)
                {
                    return Result(5, "policy not available");
                }
                string key = Guid.NewGuid().ToString("N");
                Clients[key] = new Client { AccountId = accountId, HostName = Field(form, "hostName") };
                var answer = Result(0, "registered");
                answer["clientKey"] = key;
                answer["policy"] = policy;
                return answer;
            }
            Client client;
            if (!Clients.TryGetValue(Field(form, "clientKey"), out client) || client.AccountId != accountId)
                return Result(4, "client not registered");
            if (command == "uninstalling")
            {
                Clients.Remove(Field(form, "clientKey"));
                return Result(0, "unregistered");
            }
            if (command == "updateMsgFlag")
            {
                long msgId;
                if (!long.TryParse(Field(form, "msgId"), out msgId))
                    return Result(1, "invalid access");
                client.ReadMessages.Add(msgId);
                return Result(0, "read");
            }
            try
            {
                client.WifiReports.AddRange(JArray.Parse(Field(form, "wifiInfo")).Cast<JObject>());
            }
            catch (Exception)
            {
                return Result(1, "invalid access");
            }
            return Result(0, "received");
        }

        private static string Field(Dictionary<string, string> form, string name)
        {
            string value;
            return form.TryGetValue(name, out value) ? value : "";
        }

        private static JObject Result(int flag, string message)
        {
            return new JObject { ["flag"] = flag, ["message"] = message };
        }
    }
}
