/*
 * Holds one process-wide HttpClient whose proxy is fixed when the type first initializes. A
 * proxyMode value of 1 selects an explicit proxy built as address:port from the registry, with
 * credentials only when ProxyCretification is 1. A missing or different proxyMode falls back to
 * the system proxy settings. Redirects are not followed, and TLS 1.0 to 1.2 are enabled for the
 * whole process before the client is created.
 */
using System.Net.Http;
using System.Net;

namespace RecoveryTool.Utilities
{
    public static class Http
    {
        public static HttpClient Client
        {
            get;
        }

        static Http()
        {
            // プロキシ設定
            IWebProxy proxy = null;
            int proxyModeSetting;
            if (Registry.GetValue("proxyMode", Registry.Subkey.LocalMachine, out proxyModeSetting) && proxyModeSetting == 1)
            {
                // プロキシ指定
                proxy = new WebProxy(string.Format("{0}:{1}", Constants.Registry.ProxyAddress(), Constants.Registry.ProxyPort()));
                if (Constants.Registry.ProxyCretification() == 1)
                    proxy.Credentials = new NetworkCredential(Constants.Registry.ProxyUser(), Constants.Registry.ProxyPassword());
            }
            else
            {
                // ブラウザ設定を引き継ぐ
                proxy = WebRequest.GetSystemWebProxy();
            }

            /// HTTPServerから9001エラー返却対策
            var handler = new HttpClientHandler() { Proxy = proxy, AllowAutoRedirect = false};
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            Client = new HttpClient(handler);
        }
    }
}
