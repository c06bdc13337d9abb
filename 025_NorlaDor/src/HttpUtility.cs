using System;
using System.IO;
using System.Net;
using System.Text;

namespace NorlaDor
{
    /// <summary>
    /// HTTP の取得とダウンロード (手動プロキシ設定に対応)
    /// </summary>
    public static class HttpUtility
    {
        /// <summary>
        /// プロキシ設定
        /// </summary>
        public class ProxySettings
        {
            public bool ProxyManual { get; set; }
            public string ProxyAddress { get; set; }
            public int ProxyPort { get; set; }
            public bool ProxyAuthentication { get; set; }
            public string ProxyUser { get; set; }
            public string ProxyPassword { get; set; }

            public ProxySettings(bool proxyManual, string proxyAddress, int proxyPort, bool proxyAuthentication, string proxyUser, string proxyPassword)
            {
                ProxyManual = proxyManual;
                ProxyAddress = proxyAddress;
                ProxyPort = proxyPort;
                ProxyAuthentication = proxyAuthentication;
                ProxyUser = proxyUser;
                ProxyPassword = proxyPassword;
            }
        }

        /// <summary>
        /// URL の内容を文字列で返す。失敗時は空文字。
        /// </summary>
        public static string GetHtml(string url, string cookie, string encoding, ProxySettings proxySettings)
        {
            try
            {
                var request = CreateRequest(url, cookie, null, proxySettings);
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding)))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// URL の内容をファイルに保存する
        /// </summary>
        public static bool DownloadFile(string url, string cookie, ref CookieContainer cookieContainer, string filePath, ProxySettings proxySettings)
        {
            try
            {
                var request = CreateRequest(url, cookie, cookieContainer, proxySettings);
                using (var response = request.GetResponse())
                using (var stream = response.GetResponseStream())
                using (var file = File.Create(filePath))
                {
                    stream.CopyTo(file);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Cookie と手動プロキシを設定した要求
        /// </summary>
        public static HttpWebRequest CreateRequest(string url, string cookie, CookieContainer cookieContainer, ProxySettings proxySettings)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.CookieContainer = cookieContainer;
            if (!string.IsNullOrEmpty(cookie))
            {
                request.Headers[HttpRequestHeader.Cookie] = cookie;
            }
            if (proxySettings != null && proxySettings.ProxyManual)
            {
                var proxy = new WebProxy(proxySettings.ProxyAddress, proxySettings.ProxyPort);
                if (proxySettings.ProxyAuthentication)
                {
                    proxy.Credentials = new NetworkCredential(proxySettings.ProxyUser, proxySettings.ProxyPassword);
                }
                request.Proxy = proxy;
            }
            return request;
        }
    }
}
