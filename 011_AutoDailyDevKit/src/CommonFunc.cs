/*
 * Static helpers for the client: its JSON and XML settings files, server and proxy settings in the
 * registry under GlobalParams.REG_PATH, stopping and launching processes, fetching and verifying
 * an update package, WMI queries, and the registry values that block or write-protect USB and
 * portable devices. Most file methods let GlobalParams.UseCipher choose between encrypted and
 * plain storage. GetServerInfosFromReg feeds the URL and proxy helpers, and ProxyCheck supplies
 * the proxy for both download steps. The CheckIf...IsDifferent methods compare live registry
 * values with what SetWpdFunc and SetUsbFunc write, so both sides must change together. Most
 * errors are caught and reported through the optional Message callback.
 */
using adjson;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using NorlaDor;
using Ionic.Zip;

namespace AutoDailyDevKit
{
    public static class CommonFunc
    {
        /// <summary>
        /// Optional log sink that most methods here use to report status and caught exceptions.
        /// When it is null the ?.Invoke calls drop the text, so failures show up only through
        /// return values.
        /// </summary>
        public static Action<string> Message { get; set; }

        /// <summary>
        /// Taken only by the two WritePolicy overloads around their plain-text writes, so
        /// concurrent writes through them from this process do not interleave. The cipher branches
        /// and the other writers in this class do not take it.
        /// </summary>
        private static object LockObj = new object();
        /// <summary>
        /// Appended after the account id and timestamp in GetAuthKey. A key computed elsewhere
        /// matches only if it uses the same string.
        /// </summary>
        private static string randomstr = "RANDOM_STRING_PLACEHOLDER";

        /// <summary>
        /// Win32 INI-file writer called by SetProfileValue, which does not check its bool result.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern bool WritePrivateProfileString(string section, string key, string val, string filePath);

        /// <summary>
        /// Win32 INI-file reader called by GetProfileValue. It fills retVal with at most size
        /// characters, including the terminator, and returns the number of characters copied.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);


        /// <summary>
        /// Loads the policy file, decrypting it with GlobalParams.FILE_PASSWORD when useCipher is
        /// set, parses it as a ReceivedInfo and hands back its policy. It returns false on an
        /// unreadable or empty file, bad JSON, a null result or a nonzero flag. In each of those
        /// cases policyInfo is the empty PolicyInfo created first.
        /// </summary>
        public static bool ReadPolicy(string policyFilePath, bool useCipher, out PolicyInfo policyInfo)
        {
            policyInfo =  new PolicyInfo();

            string str = "";
            // Utility.ReadFromFile on the cipher path is not wrapped in try, so anything it throws
            // reaches the caller; only the plain read is guarded.
            if (useCipher) {
                 str = Utility.ReadFromFile(policyFilePath, GlobalParams.FILE_PASSWORD);
            }
            else {
                try
                {
                    str = File.ReadAllText(policyFilePath);
                }
                catch(Exception ex)
                {
                    Message?.Invoke("File.ReadAllText error: " + ex.ToString());
                }
            }

            // Empty content covers both an empty file and a read error caught above, since str
            // stays empty after the catch.
            if (string.IsNullOrEmpty(str))
                return false;

            ReceivedInfo receivedInfo = null;
            try
            {
                receivedInfo = JsonConvert.DeserializeObject<ReceivedInfo>(str);
            }
            catch(Exception ex)
            {
                Message?.Invoke("JsonConvert.DeserializeObject error: " + ex.ToString());
            }

            if (receivedInfo == null)
                return false;

            // A nonzero flag rejects the whole document, even when it parsed and carries a policy.
            if (receivedInfo.flag != 0)
                return false;

            policyInfo = receivedInfo.policy;

            return true;
        }

        /// <summary>
        /// Same as the overload above, except that the cipher switch comes from
        /// GlobalParams.UseCipher instead of a parameter.
        /// </summary>
        public static bool ReadPolicy(string policyFilePath, out PolicyInfo policyInfo)
        {
            policyInfo = new PolicyInfo();

            string str = "";
            if(GlobalParams.UseCipher)
            {
                str = Utility.ReadFromFile(policyFilePath, GlobalParams.FILE_PASSWORD);
            }
            else
            {
                try
                {
                    str = File.ReadAllText(policyFilePath);
                }
                catch (Exception ex)
                {
                    Message?.Invoke("File.ReadAllText error: " + ex.ToString());
                }
            }

            if (string.IsNullOrEmpty(str))
                return false;

            ReceivedInfo receivedInfo = null;
            try
            {
                receivedInfo = JsonConvert.DeserializeObject<ReceivedInfo>(str);
            }
            catch (Exception ex)
            {
                Message?.Invoke("JsonConvert.DeserializeObject error: " + ex.ToString());
            }

            if (receivedInfo == null)
                return false;

            if (receivedInfo.flag != 0)
                return false;

            policyInfo = receivedInfo.policy;

            return true;
        }

        /// <summary>
        /// Reads the OAuth settings file, decrypted when GlobalParams.UseCipher is set, and
        /// deserializes it straight into GmailOAuthInfo with no flag check. It returns false only
        /// when the content is empty or parsing throws; after a parse failure gmailOAuthInfo keeps
        /// the fresh default instance.
        /// </summary>
        public static bool ReadGmailOAuthInfo(string gmailFilePath, out GmailOAuthInfo gmailOAuthInfo)
        {
            gmailOAuthInfo = new GmailOAuthInfo();

            string str = "";
            if (GlobalParams.UseCipher)
            {
                str = Utility.ReadFromFile(gmailFilePath, GlobalParams.FILE_PASSWORD);
            }
            else
            {
                try
                {
                    str = File.ReadAllText(gmailFilePath);
                }
                catch (Exception ex)
                {
                    Message?.Invoke("File.ReadAllText error: " + ex.ToString());
                }
            }

            if (string.IsNullOrEmpty(str))
                return false;

            try
            {
                gmailOAuthInfo = JsonConvert.DeserializeObject<GmailOAuthInfo>(str);
            }
            catch (Exception ex)
            {
                Message?.Invoke("JsonConvert.DeserializeObject error: " + ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Works like ReadPolicy but returns the whole ReceivedInfo. When the flag is nonzero, the
        /// parsed object is still left in receivedInfo although the method returns false, so
        /// callers must check the result before using it.
        /// </summary>
        public static bool ReadReceivedInfo(string policyFilePath, out ReceivedInfo receivedInfo)
        {
            receivedInfo = null;

            string str = "";
            if (GlobalParams.UseCipher)
            {
                str = Utility.ReadFromFile(policyFilePath, GlobalParams.FILE_PASSWORD);
            }
            else
            {
                try
                {
                    str = File.ReadAllText(policyFilePath);
                }
                catch (Exception ex)
                {
                    Message?.Invoke("File.ReadAllText error: " + ex.ToString());
                }
            }

            if (string.IsNullOrEmpty(str))
                return false;

            try
            {
                receivedInfo = JsonConvert.DeserializeObject<ReceivedInfo>(str);
            }
            catch (Exception ex)
            {
                // Parse errors here go to the console rather than to Message, so a host that
                // listens only on Message does not see them.
                Console.WriteLine(ex.ToString());
            }

            if (receivedInfo == null)
                return false;

            if (receivedInfo.flag != 0)
                return false;

            return true;
        }

        /// <summary>
        /// Serializes receivedInfo to JSON and writes it, encrypted when GlobalParams.UseCipher is
        /// set. Serialization errors and plain-write errors are caught and logged, giving false;
        /// the cipher path returns Utility.WriteToFile's own result. Unlike WritePolicy, it does
        /// not take LockObj.
        /// </summary>
        public static bool WriteReceivedInfo(string policyFilePath, ReceivedInfo receivedInfo )
        {
            bool ret = false;
            try
            {
                string str = JsonConvert.SerializeObject(receivedInfo);

                if (GlobalParams.UseCipher)
                {
                    ret = Utility.WriteToFile(str, policyFilePath, GlobalParams.FILE_PASSWORD);
                }
                else
                {
                    File.WriteAllText(policyFilePath, str);
                    ret = true;
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke("File.WriteAllText error: " + ex.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Writes a policy string that is already serialized. With useCipher, the encrypted write
        /// runs outside LockObj. The plain write runs under the lock and returns false if
        /// File.WriteAllText throws.
        /// </summary>
        public static bool WritePolicy(string policyFilePath, bool useCipher, string str)
        {
            if (useCipher)
            {
                return Utility.WriteToFile(str, policyFilePath, GlobalParams.FILE_PASSWORD);
            }

            bool ret = false;
            lock (LockObj)
            {
                try
                {
                    File.WriteAllText(policyFilePath, str);
                    ret = true;
                }
                catch(Exception ex)
                {
                    Message?.Invoke("File.WriteAllText error: " + ex.ToString());
                }
            }
            return ret;
        }

        /// <summary>
        /// Same as the overload above, with the cipher switch taken from GlobalParams.UseCipher.
        /// </summary>
        public static bool WritePolicy(string policyFilePath, string str)
        {
            if (GlobalParams.UseCipher)
            {
                return Utility.WriteToFile(str, policyFilePath, GlobalParams.FILE_PASSWORD);
            }

            bool ret = false;
            lock(LockObj)
            {
                try
                {
                    File.WriteAllText(policyFilePath, str);
                    ret = true;
                }
                catch (Exception ex)
                {
                    Message?.Invoke("File.WriteAllText error: " + ex.ToString());
                }
            }
            return ret;
        }

        /// <summary>
        /// Writes t as XML through XmlHelper, password-encrypted when GlobalParams.UseCipher is set
        /// and plain otherwise. The bool returned is XmlHelper's result.
        /// </summary>
        public static bool SerializeByPassword<T>(T t, string filePath)
        {
            if (GlobalParams.UseCipher)
            {
                return XmlHelper.SerializeXml<T>(t, filePath, GlobalParams.FILE_PASSWORD);
            }
            return XmlHelper.SerializeXmlEx<T>(t, filePath);

        }

        /// <summary>
        /// Reads t back from XML when filePath exists, picking the encrypted or plain reader by
        /// GlobalParams.UseCipher. A missing file yields default(T), which is null for reference
        /// types; t itself is only passed through to XmlHelper.
        /// </summary>
        public static T DeserializeByPassword<T>(T t, string filePath)
        {
            if (File.Exists(filePath))
            {
                if (GlobalParams.UseCipher)
                {
                    return XmlHelper.DeserializeXml<T>(t, filePath, GlobalParams.FILE_PASSWORD);
                }

                return XmlHelper.DeserializeXmlEx<T>(t, filePath);
            }

            return default(T);
        }

        /// <summary>
        /// Counterpart of SerializeByPassword that encrypts with GlobalParams.XOR_ENCRYPTION_KEY.
        /// Without the cipher, it writes the same plain XML as that method.
        /// </summary>
        public static bool SerializeByXorEncryption<T>(T t, string filePath)
        {
            if (GlobalParams.UseCipher)
            {
                return XmlHelper.SerializeXmlByXorEncryption<T>(t, filePath, GlobalParams.XOR_ENCRYPTION_KEY);
            }
            return XmlHelper.SerializeXmlEx<T>(t, filePath);

        }

        /// <summary>
        /// Asks the named process in the active console session to quit: it posts an AppExitInfo
        /// with appExit set to the mailslot, then waits up to 10 seconds. It returns true only if
        /// that process has exited. No matching process, a mailslot error code or a timeout all
        /// give false.
        /// </summary>
        public static bool EndCurrentSessionProcess(string processName, string mailslotPath)
        {
            bool ret = false;
            // Filtering by this session id leaves instances in other sessions untouched;
            // EndAllSessionProcess is the call that reaches those.
            uint sessionId = Utility.GetActiveSessionId();

            Message?.Invoke($"processName:{processName} mailslotPath:{mailslotPath} activeSessionId:{sessionId}");
            try
            {
                foreach (var p in Process.GetProcessesByName(processName).Where(p => p.SessionId == sessionId))
                {
                    AppExitInfo msg = new AppExitInfo() { appExit = true };
                    int errorCode = Mailslot.WriteToMailslot(mailslotPath, msg.GetType(), msg);
                    // Zero from WriteToMailslot means the message was posted. Any other code is
                    // logged and the process is not waited on.
                    if (errorCode == 0)
                    {
                        // WaitForExit returns after 10 seconds at the latest, and HasExited then
                        // tells the two outcomes apart.
                        p.WaitForExit(10000);
                        if (p.HasExited)
                        {
                            Message?.Invoke($"{processName}が終了しました。");
                            ret = true;
                        }
                        else
                        {
                            Message?.Invoke($"HasExited: false");
                        }
                    }
                    else
                    {
                        Message?.Invoke($"error:{errorCode}");
                    }
                    // The loop handles only the first matching process: it breaks after one
                    // message whatever the outcome, so a single message goes out however many
                    // instances run in the session.
                    break;
                }
            }
            catch (Exception e)
            {
                Message?.Invoke(e.Message);
            }

            return ret;
        }

        /// <summary>
        /// Kills every process with this name across all sessions, without waiting for any of them
        /// to end. An exception from one Kill stops the loop, so later instances survive. The
        /// result is true in every case, so it never signals a failure.
        /// </summary>
        public static bool EndAllSessionProcess(string processName)
        {
            try
            {
                foreach (Process p in Process.GetProcessesByName(processName))
                {
                    Message?.Invoke($"killed process: {processName}");
                    p.Kill();
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke("EndAllSessionProcess error: " + ex.ToString());
            }
            return true;
        }

        // アプリケーション終了処理
        public static bool EndAllSessionPasoLog()
        {
            // 現在のセッションのPasoLogを終了する
            EndCurrentSessionProcess(GlobalParams.PASOLOG_PROCESS_NAME, GlobalParams.PASOLOG_EXIT_MAILSLOT_NAME);

            // 全てのセッションのサービスを終了する
            EndAllSessionProcess("FltAgent");
            // Each helper name gets its own call, so a failure while killing one name does not
            // stop the calls for the next names.
            EndAllSessionProcess("FltSetting");
            EndAllSessionProcess("ptcmd");
            EndAllSessionProcess("CALVETO.PseudoInstaller");

            // 全てのセッションのエクスプローラー以外のアプリケーションを終了する
            EndAllSessionProcess(GlobalParams.DLL_HOST_PROCESS_NAME);

            // 全てのセッションのPasoLogを終了する
            EndAllSessionProcess(GlobalParams.PASOLOG_PROCESS_NAME);

            // True is returned regardless of outcome, because the results of the calls above are
            // not checked.
            return true;
        }

        /// <summary>
        /// Reads the registry again on every access through GetServerInfosFromReg. It returns an
        /// empty string when those settings fail validation, even if an accountId value exists.
        /// </summary>
        public static string AccountId
        {
            get
            {
                ServerInfos serverInfos;
                if (GetServerInfosFromReg(out serverInfos))
                    return serverInfos.AccountId;
                else
                    return "";
            }
        }

        /// <summary>
        /// Same pattern as AccountId: a fresh registry read on each access, and an empty string
        /// when validation fails.
        /// </summary>
        public static string Host
        {
            get
            {
                ServerInfos serverInfos;
                if (GetServerInfosFromReg(out serverInfos))
                    return serverInfos.Host;
                else
                    return "";
            }
        }

        /// <summary>
        /// Reads connection and proxy settings from HKLM under GlobalParams.REG_PATH. It returns
        /// true only when host passes StringUtility.IsHostNameOrIpAddress, port passes
        /// StringUtility.IsPort and appName is non-empty. Otherwise serverInfos stays the initial
        /// instance, with empty strings, port 0 and null ProxySettings, so any use of ProxySettings
        /// needs the true result first.
        /// </summary>
        public static bool GetServerInfosFromReg(out ServerInfos serverInfos)
        {
            bool ret = false;

            serverInfos = new ServerInfos() { Host = "", Port = 0, AccountId = "", AppName = "", ProxySettings = null };

            string host = "";
            int port = 0;
            string accountId = "";
            string appName = "";
            bool connectBySsl = false;

            HttpUtility.ProxySettings proxySettings = new HttpUtility.ProxySettings(false, "", 80, false, "", "");
            bool proxyMode = false;
            string proxyAddress = "" ;
            int proxyPort = 80;
            bool proxyCretification = false;
            string proxyUser = "";
            string proxyPassword = "";

            try
            {
                // A missing key leaves all locals at their defaults, and that fails validation
                // because host is empty.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(GlobalParams.REG_PATH))
                {
                    if (key != null)
                    {
                        host = (string)key.GetValue("host", "");
                        // port and proxyPort are read without a default. If either value is
                        // missing, or is stored as a string rather than a DWORD, the cast throws
                        // and the catch logs it. Values read before that point are kept, and later
                        // ones stay at their defaults.
                        port = (int)key.GetValue("port");
                        accountId = (string)key.GetValue("accountId", "");
                        appName = (string)key.GetValue("appName", "");
                        connectBySsl = (int)key.GetValue("connectBySsl", 0) != 0;
                        proxyMode = (int)key.GetValue("proxyMode", 0) != 0;
                        proxyAddress = (string)key.GetValue("proxyAddress", "");
                        proxyPort = (int)key.GetValue("proxyPort");
                        proxyCretification = (int)key.GetValue("proxyCretification", 0) != 0;
                        proxyUser = (string)key.GetValue("proxyUser", "");
                        proxyPassword = (string)key.GetValue("proxyPassword", "");
                    }
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke("get PasoLog Registry error: " + ex.ToString());
            }

            // Validation looks only at host, port and appName. accountId may be empty, and the
            // proxy values are not checked.
            if (StringUtility.IsHostNameOrIpAddress(host) && StringUtility.IsPort(port.ToString())
                && !string.IsNullOrEmpty(appName))
            {
                ret = true;
            }

            if (ret)
            {
                proxySettings.ProxyManual = proxyMode;
                // Address and port are copied only in manual proxy mode. With proxyMode 0 they
                // stay empty and 80, as set by the constructor call above, even if the registry
                // holds other values.
                if(proxySettings.ProxyManual)
                {
                    proxySettings.ProxyAddress = proxyAddress;
                    proxySettings.ProxyPort = proxyPort;
                }

                proxySettings.ProxyAuthentication = proxyCretification;
                if (proxySettings.ProxyAuthentication) {
                    proxySettings.ProxyUser = proxyUser;
                }

                // The password is copied whenever it is non-empty, independent of the
                // authentication flag, unlike the user name above.
                if(!string.IsNullOrEmpty(proxyPassword))
                {
                    proxySettings.ProxyPassword = proxyPassword;
                }

                serverInfos = new ServerInfos()
                {
                    Host = host,
                    Port = port,
                    AccountId = accountId,
                    AppName = appName,
                    ConnectBySsl = connectBySsl,
                    ProxySettings = proxySettings
                };
            }

            return ret;
        }

        /// <summary>
        /// Reads the value named by GlobalParams.CLIENT_KEY under GlobalParams.REG_PATH through
        /// ReadFromReg.
        /// </summary>
        public static string GetClientKey()
        {
            return ReadFromReg(GlobalParams.CLIENT_KEY);
        }

        /// <summary>
        /// True only when the registry value named by GlobalParams.CLOUD reads as exactly 1.
        /// </summary>
        public static bool IsCloud
        {
            get
            {
                return ReadFromReg<int>(GlobalParams.CLOUD) == 1;
            }
        }

        /// <summary>
        /// This property and UpdateTestPath below read override values under GlobalParams.REG_PATH,
        /// fresh on each access.
        /// </summary>
        public static string UpdateTestHostName
        {
            get
            {
                return ReadFromReg("UpdateTestHostName");
            }
        }

        public static string UpdateTestPath
        {
            get
            {
                return ReadFromReg("UpdateTestPath");
            }
        }

        /// <summary>
        /// Builds the client URL by filling GlobalParams.CLIENT_CONNECTION_URL with scheme, host,
        /// port and app name, in that order. It uses https when connectBySsl is nonzero and returns
        /// an empty string when the registry settings fail validation.
        /// </summary>
        public static string GetClientConnectionUrl()
        {
            ServerInfos serverInfos;

            string clientConnectionUrl = "";
            if (GetServerInfosFromReg(out serverInfos))
            {
                clientConnectionUrl = string.Format(
                    GlobalParams.CLIENT_CONNECTION_URL,
                    serverInfos.ConnectBySsl ? "https" : "http",
                    serverInfos.Host,
                    serverInfos.Port,
                    serverInfos.AppName);
            }

            return clientConnectionUrl;
        }

        /// <summary>
        /// With show set, creates or overwrites the shortcut at shortcutPath so it points at
        /// exeFilePath and uses that file's first icon; otherwise it deletes the shortcut. Errors
        /// in either branch are logged, not thrown.
        /// </summary>
        public static void ShowIcon(bool show, string exeFilePath, string shortcutPath, string arguments = null)
        {
            if (show)
            {
                try
                {
                    // The COM object created from this CLSID supplies CreateShortcut, and dynamic
                    // binds its members at run time.
                    dynamic shell = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
                    var link = shell.CreateShortcut(shortcutPath);
                    link.TargetPath = exeFilePath;
                    link.IconLocation = $"{exeFilePath},0";
                    if (arguments != null)
                    {
                        link.Arguments = arguments;
                    }
                    link.Save();
                    // Both COM objects are released explicitly. If Save throws, the catch skips
                    // these calls and release is left to the runtime.
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(link);
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(shell);
                }
                catch (Exception ex)
                {
                    Message?.Invoke("Show Icon error: " + ex.ToString());
                }
            }
            else
            {
                try
                {
                    // File.Delete does not throw when the file is absent, so hiding an icon that
                    // was never shown is quiet.
                    File.Delete(shortcutPath);
                }
                catch(Exception ex)
                {
                    Message?.Invoke("File.Delete error: " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Runs the command interpreter from ComSpec with the given arguments in a hidden window
        /// and waits at most one second. A longer command keeps running after the wait, and
        /// disposing the Process object does not stop it.
        /// </summary>
        public static void StartCommandPrompt(string arguments)
        {
            try
            {
                // The output is not redirected, as nothing reads it and a full pipe would block
                // the command.
                using (Process p = new Process
                {
                    StartInfo =
                    {
                        FileName = Environment.GetEnvironmentVariable("ComSpec"),
                        UseShellExecute = false,
                        RedirectStandardOutput = false,
                        RedirectStandardInput = false,
                        CreateNoWindow = true,
                        Arguments = arguments
                    }
                })
                {
                    p.Start();
                    p.WaitForExit(1000);
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke("StartCommandPrompt error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Reads regKeyName under GlobalParams.REG_PATH and returns whatever
        /// RegistryUtility.ReadFromReg stores in its out parameter. The success flag is discarded,
        /// so here a failed read cannot be told apart from a stored value.
        /// </summary>
        public static T ReadFromReg<T>(string regKeyName)
        {
            T value = default(T);
            RegistryUtility.ReadFromReg<T>(GlobalParams.REG_PATH, regKeyName, out value);
            return value;
        }

        /// <summary>
        /// String form of the reader above, with the same path and the same discarded success flag.
        /// </summary>
        public static string ReadFromReg(string regKeyName)
        {
            string value = "";
            RegistryUtility.ReadFromReg(GlobalParams.REG_PATH, regKeyName, out value);
            return value;
        }

        /// <summary>
        /// True when the AppType registry value is 1. ProxyCheck uses this to decide whether the
        /// registry proxy settings apply at all.
        /// </summary>
        public static bool CooperateWithManager()
        {
            return ReadFromReg<int>("AppType") == 1;
        }

        /// <summary>
        /// Fetches a one-line list from textUrl through the proxy from ProxyCheck and splits it on
        /// commas into file name, hash, size and version. For example, "setup.zip,ab12,2048,3.1"
        /// gives FileSize 2048, and a size that does not parse leaves 0. An empty response, or any
        /// field count other than four, returns false with an empty DownloadListInfo.
        /// </summary>
        public static bool GetInfoFromDownloadList(string textUrl, out DownloadListInfo info)
        {
            info = new DownloadListInfo();

            var fileName = "";
            var hash = "";
            long fileSize = 0;
            var version = "";

            var cn = "";

            HttpUtility.ProxySettings proxySettings = new HttpUtility.ProxySettings(false, "", 80, false, "", "");
            // The object built on the line above is replaced here, so only ProxyCheck's settings
            // reach the request.
            proxySettings = ProxyCheck();

            string res = NorlaDor.HttpUtility.GetHtml(textUrl, cn, "utf-8", proxySettings);

            if (string.IsNullOrEmpty(res))
            {
                return false;
            }

            // Split keeps every comma, so a file name or version that contains a comma changes the
            // count and is rejected.
            var arr = res.Split(',');
            if (arr.Length != 4)
            {
                return false;
            }

            fileName = arr[0];
            hash = arr[1];
            long.TryParse(arr[2], out fileSize);
            version = arr[3];

            info = new DownloadListInfo
            {
                FileName = fileName,
                Hash = hash,
                FileSize = fileSize,
                Version = version
            };

            return true;
        }

        /// <summary>
        /// Accepts only a bare file name: non-empty, free of the characters
        /// Path.GetInvalidFileNameChars lists, which on Windows include the directory separators,
        /// and not "." or "..". Such a name cannot take Path.Combine out of the target folder.
        /// </summary>
        private static bool IsPlainFileName(string name)
        {
            return !string.IsNullOrEmpty(name)
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && name != "." && name != "..";
        }

        /// <summary>
        /// Downloads the package named in info, extracts it with GlobalParams.UpdatePassword and
        /// checks the hash of the setup file inside. Return codes: 0 success, -1 download failed,
        /// -2 not a plain .zip name, -3 extraction failed, -4 setup file missing, -5 hash mismatch.
        /// setupFilePath is set once extraction succeeds, so it is non-empty with -4 or -5.
        /// </summary>
        public static int DownloadProc(DownloadListInfo info, string downloadDir, string gdPath, out string setupFilePath)
        {
            setupFilePath = "";

            // Both the full name and the name without .zip must be plain, since the stem becomes a
            // folder name and the setup file name below.
            if (!IsPlainFileName(info.FileName) || !info.FileName.EndsWith(".zip")
                || !IsPlainFileName(info.FileName.Substring(0, info.FileName.Length - ".zip".Length)))
            {
                return -2;
            }

            var updatePath = "";

            // A caller-supplied gdPath replaces GlobalParams.UpdatePath. It is joined to the file
            // name by plain concatenation, so it needs its own trailing separator.
            if (string.IsNullOrEmpty(gdPath))
            {
                updatePath = GlobalParams.UpdatePath;
            }
            else
            {
                updatePath = gdPath;
            }

            var cn = "";

            CookieContainer cookie = new CookieContainer();
            var filePath = Path.Combine(downloadDir, info.FileName);
            var fileUrl = $"{updatePath}{info.FileName}";

            Message?.Invoke($"filePath:{filePath}");
            Message?.Invoke($"fileUrl:{fileUrl}");

            HttpUtility.ProxySettings proxySettings = new HttpUtility.ProxySettings(false, "", 80, false, "", "");
            proxySettings = ProxyCheck();

            if (!NorlaDor.HttpUtility.DownloadFile(fileUrl, cn, ref cookie, filePath, proxySettings))
            {
                return -1;
            }

            if (!info.FileName.EndsWith(".zip"))
            {
                return -2;
            }

            var isUnzip = false;
            // For "Setup.zip", fname is "Setup": the package extracts to downloadDir\Setup, and
            // the expected setup file is downloadDir\Setup\Setup.
            var fname = info.FileName.Substring(0, info.FileName.Length - ".zip".Length);
            var unzipPath = Path.Combine(downloadDir, fname);
            try
            {
                // Any earlier extraction is removed first so files from a previous package do not
                // remain. If the delete fails, the catch turns it into -3.
                if (Directory.Exists(unzipPath))
                {
                    Directory.Delete(unzipPath, true);
                }

                using (var zf = ZipFile.Read(filePath))
                {
                    // Every entry is resolved against the extraction folder before anything is
                    // written. An entry such as ..\x resolves outside unzipBase, so the
                    // IOException reaches the catch and the method returns -3 with nothing
                    // extracted. The trailing separator keeps a sibling folder such as
                    // downloadDir\Setup2 from passing the prefix test.
                    var unzipBase = Path.GetFullPath(unzipPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    foreach (var entry in zf)
                    {
                        var entryPath = Path.GetFullPath(Path.Combine(unzipPath, entry.FileName));
                        if (!entryPath.StartsWith(unzipBase, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new IOException("zip entry outside of extraction folder: " + entry.FileName);
                        }
                    }

                    // The password is set only after the entry check, because only ExtractAll
                    // needs it to decrypt entries.
                    zf.Password = GlobalParams.UpdatePassword;
                    zf.ExtractAll(unzipPath);

                    isUnzip = true;
                }
            }
            catch(Exception ex)
            {
                Message?.Invoke("unzip error: " + ex.ToString());
            }

            if (!isUnzip)
            {
                return -3;
            }

            setupFilePath = Path.Combine(unzipPath, fname);

            if (!File.Exists(setupFilePath))
            {
                return -4;
            }

            // hash値チェック
            var hash = Utility.CreateHash(setupFilePath, FileShare.ReadWrite);
            // string.Compare here is case-sensitive, so the hash text in the list must match the
            // exact format Utility.CreateHash produces, including letter case.
            if (string.Compare(info.Hash, hash) != 0)
            {
                return -5;
            }

            return 0;
        }


        // 認証文字列生成
        public static string GetAuthKey(DateTime dt, string accountId)
        {
            // Formats dt with GlobalParams.DATE_TIME_FORMAT2 under the en-US culture so the text
            // does not vary with the machine's locale. The same instant and account id then give
            // the same key on any machine.
            string yyyyMMddHHmmss_sss = dt.ToString(GlobalParams.DATE_TIME_FORMAT2, new System.Globalization.CultureInfo("en-US"));

            // The key is the Base64 SHA-1 of accountId, the formatted time and randomstr, joined
            // with no separator and encoded as UTF-8. SHA-1 yields 20 bytes, which Base64 turns
            // into a 28-character string ending in one '=' pad.
            var text = $"{accountId}{yyyyMMddHHmmss_sss}{randomstr}";
            var bytes = Encoding.UTF8.GetBytes(text);
            using (var sha1 = new SHA1Managed())
            {
                var result = Convert.ToBase64String(sha1.ComputeHash(bytes));
                return result;
            }
        }

        /// <summary>
        /// Splits srcList, in order, into the entries StringUtility.IsHostNameOrIpAddress accepts
        /// and everything else, so each entry lands in exactly one output array. An empty input
        /// gives two empty arrays, and a null srcList throws from the foreach.
        /// </summary>
        public static void ClassifyToHostsAndKeywords(string[] srcList,
            out string[] hostsFilteredArray, out string[] keywordsFilteredArray)
        {
            hostsFilteredArray = new string[] { };
            keywordsFilteredArray = new string[] { };

            var tempHosts = new List<string>();
            var tempKeywords = new List<string>();

            foreach (var domain in srcList)
            {
                if (StringUtility.IsHostNameOrIpAddress(domain))
                {
                    tempHosts.Add(domain);
                }
                else
                {
                    tempKeywords.Add(domain);
                }
            }

            hostsFilteredArray = tempHosts.ToArray();
            keywordsFilteredArray = tempKeywords.ToArray();
        }

        /// <summary>
        /// Runs the WQL query and returns the key property of the first result as text, skipping
        /// results where that property is null. It returns false with an empty value when nothing
        /// matches or the query throws, for example on an unknown class or property.
        /// </summary>
        public static bool GetFirstInfoFromWmi(string query, string key, out string value)
        {
            value = "";
            bool ret = false;

            try
            {
                using (var mcs = new ManagementObjectSearcher(query))
                {
                    foreach (var mco in mcs.Get())
                    {
                        if (mco.GetPropertyValue(key) != null)
                        {
                            value = mco.GetPropertyValue(key).ToString();
                            ret = true;
                            break;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Message?.Invoke("GetFirstInfoFromWmi error: " + ex.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Typed variant: the property is unboxed straight to T, so T must match the WMI type
        /// exactly; a uint32 property needs uint, not int. A mismatch throws InvalidCastException,
        /// which is logged and gives false with default(T).
        /// </summary>
        public static bool GetFirstInfoFromWmi<T>(string query, string key, out T value)
        {
            value = default(T);
            bool ret = false;

            try
            {
                using (var mcs = new ManagementObjectSearcher(query))
                {
                    foreach (var mco in mcs.Get())
                    {
                        if (mco.GetPropertyValue(key) != null)
                        {
                            value = (T)mco.GetPropertyValue(key);
                            ret = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke("GetFirstInfoFromWmi error: " + ex.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Like the first overload, but it considers only results whose conditionKey property is
        /// true. The cast to bool throws for a non-boolean condition property, and that is caught
        /// and reported as false.
        /// </summary>
        public static bool GetFirstInfoFromWmi(string query, string key, string conditionKey, out string value)
        {
            value = "";
            bool ret = false;

            try
            {
                using (var mcs = new ManagementObjectSearcher(query))
                {
                    foreach (var mco in mcs.Get())
                    {
                        if (mco.GetPropertyValue(conditionKey) != null)
                        {
                            if ((bool)mco[conditionKey])
                            {
                                if (mco.GetPropertyValue(key) != null)
                                {
                                    value = mco.GetPropertyValue(key).ToString();
                                    ret = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke("GetFirstInfoFromWmi error: " + ex.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Typed form of the conditional search, with the same exact-type unboxing rule for T.
        /// </summary>
        public static bool GetFirstInfoFromWmi<T>(string query, string key, string conditionKey, out T value)
        {
            value = default(T);
            bool ret = false;

            try
            {
                using (var mcs = new ManagementObjectSearcher(query))
                {
                    foreach (var mco in mcs.Get())
                    {
                        if (mco.GetPropertyValue(conditionKey) != null)
                        {
                            if ((bool)mco[conditionKey])
                            {
                                if (mco.GetPropertyValue(key) != null)
                                {
                                    value = (T)mco.GetPropertyValue(key);
                                    ret = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke("GetFirstInfoFromWmi error: " + ex.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Collects the key property as text from every result, skipping nulls. True means the
        /// query completed, even with zero rows. If an exception occurs, values still holds
        /// whatever was gathered before it, and the result is false.
        /// </summary>
        public static bool GetInfoFromWmi(string query, string key, out IEnumerable<string> values)
        {
            var list = new List<string>();
            bool ret = false;

            try
            {
                using (var mcs = new ManagementObjectSearcher(query))
                {
                    foreach (var mco in mcs.Get())
                    {
                        if (mco.GetPropertyValue(key) != null)
                        {
                            list.Add(mco.GetPropertyValue(key).ToString());
                        }
                    }
                    ret = true;
                }
            }
            catch(Exception ex)
            {
                Message?.Invoke("GetInfoFromWmi error: " + ex.ToString());
            }

            values = list;
            return ret;
        }

        /// <summary>
        /// Starts filePath, with args when they are non-empty, and blocks with no timeout until the
        /// process exits, then reports its exit code. Any failure goes to Trace rather than Message
        /// and yields false with exitCode 0.
        /// </summary>
        public static bool LaunchExe(out int exitCode, string filePath, string args = "")
        {
            exitCode = 0;
            var ret = false;
            try
            {
                var pobj = string.IsNullOrEmpty(args) ?
                    Process.Start(filePath) : Process.Start(filePath, args);
                pobj.WaitForExit();
                exitCode = pobj.ExitCode;
                ret = true;
            }
            catch(Exception ex) {
                Trace.WriteLine(ex.Message);
            }

            return ret;
        }

        /// <summary>
        /// Folder of the executing assembly with a trailing backslash, used to find the installer
        /// that sits next to this assembly.
        /// </summary>
        private static string InstancePath
        {
            get
            {
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\";
            }
        }

        /// <summary>
        /// Runs the installer next to this assembly and blocks until it ends. Only the low 16 bits
        /// of the exit code, read as a signed short, become exitCode; when that is -5, the high 16
        /// bits carry a detail code. For example, exit code 0x0003FFFB gives exitCode -5 and
        /// detailError 3.
        /// </summary>
        public static bool LaunchPseudoInstaller(string args, out int exitCode, out int detailError)
        {
            exitCode = 0;
            detailError = 0;
            var filePath = Path.Combine(InstancePath, "CALVETO.PseudoInstaller.exe");

            var ret = false;
            try
            {
                // If the installer cannot be started, the catch logs the error and the method
                // returns false with both codes at 0.
                var pobj = Process.Start(filePath, args);
                pobj.WaitForExit();
                exitCode = (short)pobj.ExitCode;
                if (exitCode == -5)
                {
                    // The shift keeps the sign and the short cast keeps it too, so exit code
                    // 0xFFFFFFFB gives detailError -1.
                    detailError = (short)(pobj.ExitCode >> 16);
                }
                ret = true;
            }
            catch (Exception ex)
            {
                Message?.Invoke("LaunchPseudoInstaller error: " + ex.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Escapes a value for a single-quoted WQL string. Backslashes are doubled first, then each
        /// quote gets a backslash, so it's becomes it\'s; the reverse order would also double the
        /// backslashes just added for quotes. Null becomes an empty string.
        /// </summary>
        private static string EscapeWql(string value)
        {
            return (value ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Looks up the current user's Win32_UserAccount by name and returns its FullName. It falls
        /// back to the logon name when WMI finds no match, the query fails or the full name is
        /// blank.
        /// </summary>
        public static string GetAccountName()
        {
            var accountWmi = $"SELECT * FROM Win32_UserAccount WHERE Name = '{EscapeWql(Environment.UserName)}'";

            var value = "";
            GetFirstInfoFromWmi(accountWmi, "FullName", out value);
            if(string.IsNullOrEmpty(value))
            {
                value = Environment.UserName;
            }

            return value;
        }

        /// <summary>
        /// Lists the names of accounts whose domain equals the machine name. The success flag is
        /// ignored, so a failed query returns the partial or empty list rather than null.
        /// </summary>
        public static IEnumerable<string> GetLocalAccounts()
        {
            var wql = $"SELECT * FROM Win32_UserAccount WHERE domain='{EscapeWql(Environment.MachineName)}'";

            IEnumerable<string> values;
            var ret = GetInfoFromWmi(wql, "Name", out values);

            return values;
        }

        /// <summary>
        /// Sets or clears Deny_Read and Deny_Write under both WPD settings paths below rootReg,
        /// creating the keys if they are absent. Clearing also deletes two fixed device-class
        /// subtrees under RemovableStorageDevices. A single try wraps everything, so the first
        /// failure skips all later steps.
        /// </summary>
        public static void ForbitWpdDevice(bool forbit, RegistryKey rootReg)
        {
            try
            {
                foreach (var s in new[] { GlobalParams.WPD_SETTINGS_PATH_1, GlobalParams.WPD_SETTINGS_PATH_2 })
                {
                    using (RegistryKey key = rootReg.CreateSubKey(s))
                    {
                        if (forbit)
                        {
                            key.SetValue("Deny_Read", 1);
                            key.SetValue("Deny_Write", 1);
                        }
                        else
                        {
                            // The false argument makes DeleteValue ignore values that are already
                            // absent, so clearing twice does no harm.
                            key.DeleteValue("Deny_Read", false);
                            key.DeleteValue("Deny_Write", false);
                        }
                    }
                }

                if (!forbit)
                {
                    using (RegistryKey key = rootReg.CreateSubKey(GlobalParams.RemovableStorageDevices))
                    {
                        // Passing false makes DeleteSubKeyTree quiet when the subtree does not
                        // exist.
                        key.DeleteSubKeyTree("{6AC27878-A6FA-4155-BA85-F98F491D4F33}", false);
                        key.DeleteSubKeyTree("{F33FDC04-D1AC-4E8E-9A30-19BBD4B108AE}", false);
                    }
                }
            }
            catch(Exception ex)
            {
                Message?.Invoke("ForbitWpdDevice error: " + ex.ToString());
            }
        }
        /// <summary>
        /// Applies WPD mode func to both the group policy object's machine registry and HKLM: 0
        /// clears the deny values, 1 denies reading and writing, and 2 denies writing only. Any
        /// other value changes nothing. gpo is passed by ref but is not reassigned here.
        /// </summary>
        public static void SetWpdFunc(int func, ref GroupPolicyObject gpo)
        {
            switch (func)
            {
                case 0:
                    // The GPO root key is disposed before the HKLM pass. Failures inside
                    // ForbitWpdDevice are logged there, but in cases 0 and 1 an exception from
                    // GetRootRegistryKey itself is not caught.
                    using (RegistryKey rootReg = gpo.GetRootRegistryKey(GroupPolicySection.Machine))
                    {
                        ForbitWpdDevice(false, rootReg);
                    }
                    ForbitWpdDevice(false, Registry.LocalMachine);
                    break;
                case 1:
                    using (RegistryKey rootReg = gpo.GetRootRegistryKey(GroupPolicySection.Machine))
                    {
                        ForbitWpdDevice(true, rootReg);
                    }
                    ForbitWpdDevice(true, Registry.LocalMachine);
                    break;
                // Read-only mode is written inline here. Each root has its own try, so a failure
                // on the policy object still lets the HKLM values be written.
                case 2:
                    try
                    {
                        using (RegistryKey rootReg = gpo.GetRootRegistryKey(GroupPolicySection.Machine))
                        {
                            foreach (var s in new[] { GlobalParams.WPD_SETTINGS_PATH_1, GlobalParams.WPD_SETTINGS_PATH_2 })
                            {
                                using (RegistryKey key = rootReg.CreateSubKey(s))
                                {
                                    key.DeleteValue("Deny_Read", false);
                                    key.SetValue("Deny_Write", 1);  // 読み取りのみ:Deny_WriteにのみTRUEをセットする.
                                }
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        Message?.Invoke("SetWpdFunc error: " + ex.ToString());
                    }

                    try
                    {
                        using (RegistryKey rootReg = Registry.LocalMachine)
                        {
                            foreach (var s in new[] { GlobalParams.WPD_SETTINGS_PATH_1, GlobalParams.WPD_SETTINGS_PATH_2 })
                            {
                                using (RegistryKey key = rootReg.CreateSubKey(s))
                                {
                                    key.DeleteValue("Deny_Read", false);
                                    key.SetValue("Deny_Write", 1);  // 読み取りのみ:Deny_WriteにのみTRUEをセットする.
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Message?.Invoke("SetWpdFunc error: " + ex.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// Write-protect mode for USB storage: sets WriteProtect in HKLM, clears Deny_Read and sets
        /// Deny_Write under rootReg, and sets the SD Start value to 4. Each step has its own try,
        /// so one failed write does not block the next.
        /// </summary>
        private static void ReadOnlyUsbDevice(RegistryKey rootReg)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(GlobalParams.USB_SETTINGS_PATH_2))
                {
                    key.SetValue("WriteProtect", 1);
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke("Registry SetValue error: " + ex.ToString());
            }

            try
            {
                using (RegistryKey key = rootReg.CreateSubKey(GlobalParams.USB_SETTINGS_PATH_1))
                {
                    key.DeleteValue("Deny_Read", false);
                    key.SetValue("Deny_Write", 1);  // 読み取りのみ:Deny_WriteにのみTRUEをセットする.
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke("Registry Set/Delete Value error: " + ex.ToString());
            }

            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(GlobalParams.SD_SETTINGS_PATH))
                {
                    key.SetValue("Start", 4);
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke("Registry SetValue error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Device-install restriction keys, read from HKLM by GetValues and through RegistryUtility
        /// by CheckIfUsbSettingIsDifferent.
        /// </summary>
        private static readonly string RESTRICTIONS_REG_PATH = "Software\\Policies\\Microsoft\\Windows\\DeviceInstall\\Restrictions";
        private static readonly string ALLOW_DEVICE_CLASSES_REG_PATH = RESTRICTIONS_REG_PATH + "\\AllowDeviceClasses";
        private static readonly string ALLOW_DEVICE_IDS_REG_PATH = RESTRICTIONS_REG_PATH + "\\AllowDeviceIDs";
        private static readonly string DENIED_POLICY_REG_PATH = RESTRICTIONS_REG_PATH + "\\DeniedPolicy";

        /// <summary>
        /// Returns every value under regPath in HKLM, cast to string, in the order GetValueNames
        /// reports. False means the key is missing or a read failed, including a non-string value
        /// that fails the cast. An existing key with no values gives true and an empty array.
        /// </summary>
        private static bool GetValues(string regPath, out string[] values)
        {
            values = new string[] { };

            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(regPath))
                {
                    if (key == null)
                        return false;

                    var names = key.GetValueNames();
                    var list = new List<string>();
                    foreach (var name in names)
                    {
                        list.Add((string)key.GetValue(name));
                    }

                    values = list.ToArray();
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares the current WPD deny values with what SetWpdFunc writes for func: 0 expects
        /// Deny_Read 0 and Deny_Write 0, 1 expects 1 and 1, and 2 expects Deny_Read 0 and
        /// Deny_Write 1. It returns true at the first mismatch; for example, func 1 with Deny_Write
        /// 0 fails the second check. A func outside 0 to 2 never mismatches.
        /// </summary>
        public static bool CheckIfWpdSettingIsDifferent(int func)
        {
            foreach (var s in new[] { GlobalParams.WPD_SETTINGS_PATH_1, GlobalParams.WPD_SETTINGS_PATH_2 })
            {
                int ret;
                // The success flag of each read is ignored, so ret holds whatever RegistryUtility
                // leaves when a value is missing.
                RegistryUtility.ReadFromReg<int>(s, "Deny_Read", out ret);
                if ((func == 0 && ret != 0) || (func == 1 && ret != 1) || (func == 2 && ret != 0))
                {
                    Message?.Invoke($"func:{func} Deny_Read");
                    return true;
                }

                RegistryUtility.ReadFromReg<int>(s, "Deny_Write", out ret);
                if ((func == 0 && ret != 0) || (func == 1 && ret != 1) || (func == 2 && ret != 1))
                {
                    Message?.Invoke($"func:{func} Deny_Write");
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reports whether the registry differs from the USB state that func calls for, stopping at
        /// the first difference and logging which value it was. Cases 0 and 2 require the
        /// device-install restriction values to be absent. Case 1 requires them to be present with
        /// set values and compares the allowed hardware IDs with hardwareIds. Any func outside 0 to
        /// 2 returns false.
        /// </summary>
        public static bool CheckIfUsbSettingIsDifferent(int func, string[] hardwareIds)
        {
            switch (func)
            {
                case 0:  // 利用を禁止しない
                {
                    int value;

                    // Expected values for mode 0 are WriteProtect 0, Deny_Read 0, Deny_Write 0 and
                    // Start 3, the values ForbitUsbDevice(false) writes.
                    RegistryUtility.ReadFromReg<int>(GlobalParams.USB_SETTINGS_PATH_2, "WriteProtect", out value);
                    if (value != 0)
                    {
                        Message?.Invoke($"changing func:{func} WriteProtect");
                        return true;
                    }

                    RegistryUtility.ReadFromReg<int>(GlobalParams.USB_SETTINGS_PATH_1, "Deny_Read", out value);
                    if (value != 0)
                    {
                        Message?.Invoke($"changing func:{func} Deny_Read");
                        return true;
                    }

                    RegistryUtility.ReadFromReg<int>(GlobalParams.USB_SETTINGS_PATH_1, "Deny_Write", out value);
                    if (value != 0)
                    {
                        Message?.Invoke($"changing func:{func} Deny_Write");
                        return true;
                    }

                    RegistryUtility.ReadFromReg<int>(GlobalParams.SD_SETTINGS_PATH, "Start", out value);
                    if (value != 3)
                    {
                        Message?.Invoke($"changing func:{func} Start");
                        return true;
                    }

                    var reg_values = new[] {
                        "AllowAdminInstall", "AllowDeviceClasses", "AllowDeviceIDs", "DenyUnspecified" };

                    // In mode 0, a read that succeeds counts as a difference whatever it holds,
                    // because these restriction values are expected to be gone.
                    foreach (var reg_name in reg_values)
                    {
                        if (RegistryUtility.ReadFromReg<int>(RESTRICTIONS_REG_PATH, reg_name, out value))
                        {
                            Message?.Invoke($"changing func:{func} {reg_name}");
                            return true;
                        }
                    }

                    var reg_values_denied = new[] { "DetailText", "SimpleText" };
                    foreach (var reg_name in reg_values_denied)
                    {
                        string value_denied;
                        if (RegistryUtility.ReadFromReg(DENIED_POLICY_REG_PATH, reg_name, out value_denied))
                        {
                            Message?.Invoke($"changing func:{func} {reg_name}");
                            return true;
                        }
                    }

                    string value_allowDevicesClasses;
                    if (RegistryUtility.ReadFromReg(ALLOW_DEVICE_CLASSES_REG_PATH, "1", out value_allowDevicesClasses))
                    {
                        Message?.Invoke($"changing func:{func} 1");
                        return true;
                    }

                    string[] value_allowDevices;
                    // GetValues returns true for an existing AllowDeviceIDs key even when it has
                    // no values, so the key's presence alone counts as a difference.
                    if (GetValues(RESTRICTIONS_REG_PATH + @"\AllowDeviceIDs", out value_allowDevices))
                    {
                        Message?.Invoke($"changing func:{func} AllowDeviceIDs");
                        return true;
                    }

                    break;
                }
                case 1:  // 全デバイスの利用を禁止する
                {
                    int value_;

                    // SetUsbFunc(1) writes the forbid values of ForbitUsbDevice: 1/1/1 and Start 4.
                    RegistryUtility.ReadFromReg<int>(GlobalParams.USB_SETTINGS_PATH_2, "WriteProtect", out value_);
                    if (value_ != 1)
                    {
                        Message?.Invoke($"changing func:{func} WriteProtect");
                        return true;
                    }

                    RegistryUtility.ReadFromReg<int>(GlobalParams.USB_SETTINGS_PATH_1, "Deny_Read", out value_);
                    if (value_ != 1)
                    {
                        Message?.Invoke($"changing func:{func} Deny_Read");
                        return true;
                    }

                    RegistryUtility.ReadFromReg<int>(GlobalParams.USB_SETTINGS_PATH_1, "Deny_Write", out value_);
                    if (value_ != 1)
                    {
                        Message?.Invoke($"changing func:{func} Deny_Write");
                        return true;
                    }

                    RegistryUtility.ReadFromReg<int>(GlobalParams.SD_SETTINGS_PATH, "Start", out value_);
                    if (value_ != 4)
                    {
                        Message?.Invoke($"changing func:{func} Start");
                        return true;
                    }

                    // In mode 1, a missing value counts as a difference just like a wrong one.
                    // AllowAdminInstall must read 0, while AllowDeviceClasses, AllowDeviceIDs and
                    // DenyUnspecified must read 1.
                    bool ret;
                    {
                        ret = RegistryUtility.ReadFromReg<int>(RESTRICTIONS_REG_PATH, "AllowAdminInstall", out value_);
                    }
                    if (!ret || value_ != 0)
                    {
                        Message?.Invoke($"changing func:{func} AllowAdminInstall");
                        return true;
                    }

                    {
                        ret = RegistryUtility.ReadFromReg<int>(RESTRICTIONS_REG_PATH, "AllowDeviceClasses", out value_);
                    }
                    if (!ret || value_ != 1)
                    {
                        Message?.Invoke($"changing func:{func} AllowDeviceClasses");
                        return true;
                    }

                    {
                        ret = RegistryUtility.ReadFromReg<int>(RESTRICTIONS_REG_PATH, "AllowDeviceIDs", out value_);
                    }

                    if (!ret || value_ != 1)
                    {
                        Message?.Invoke($"changing func:{func} AllowDeviceIDs");
                        return true;
                    }

                    {
                        ret = RegistryUtility.ReadFromReg<int>(RESTRICTIONS_REG_PATH, "DenyUnspecified", out value_);
                    }
                    if (!ret || value_ != 1)
                    {
                        Message?.Invoke($"changing func:{func} DenyUnspecified");
                        return true;
                    }

                    var reg_values_denied = new[] { "DetailText", "SimpleText" };
                    foreach (var reg_name in reg_values_denied)
                    {
                        string value_denied;
                        // Both denied-policy texts must exist and be non-empty.
                        if (!RegistryUtility.ReadFromReg(DENIED_POLICY_REG_PATH, reg_name, out value_denied) || string.IsNullOrEmpty(value_denied))
                        {
                            Message?.Invoke($"changing func:{func} {reg_name}");
                            return true;
                        }
                    }

                    string value_allowDevicesClasses;
                    {
                        ret = RegistryUtility.ReadFromReg(ALLOW_DEVICE_CLASSES_REG_PATH, "1", out value_allowDevicesClasses);
                    }
                    if (!ret || string.IsNullOrEmpty(value_allowDevicesClasses))
                    {
                        Message?.Invoke($"changing func:{func} 1");
                        return true;
                    }

                    string[] value_allowDevices;
                    {
                        ret = GetValues(RESTRICTIONS_REG_PATH + @"\AllowDeviceIDs", out value_allowDevices);
                    }
                    // A missing AllowDeviceIDs key is tolerated only when hardwareIds is empty. In
                    // that case value_allowDevices is the empty array GetValues set, so the
                    // comparison below sees two empty lists and reports no change.
                    if (hardwareIds.Length != 0 && !ret)
                    {
                        Message?.Invoke($"changing func:{func} AllowDeviceIDs");
                        return true;
                    }

                    // The fixed IDs are removed from the stored list before it is compared with
                    // hardwareIds. List.Remove drops only the first occurrence of each, so a
                    // duplicate fixed ID would remain and count as a change.
                    var prevHardwareIds = new List<string>(value_allowDevices);
                    prevHardwareIds.Remove("");
                    prevHardwareIds.Remove(@"USB\Class_08&SubClass_06&Prot_50");
                    prevHardwareIds.Remove(@"STORAGE\Volume");
                    prevHardwareIds.Remove(@"wpdbusenum\fs");
                    prevHardwareIds.Remove(@"UMB\UMBUS");
                    prevHardwareIds.Remove(@"USB\Class_08&SubClass_04&Prot_00");
                    // IsListChanged compares position by position, so the order of hardwareIds
                    // must match the order of the stored values.
                    if (IsListChanged(prevHardwareIds, hardwareIds.ToList()))
                    {
                        Message?.Invoke($"changing func:{func}");
                        return true;
                    }

                    break;
                }
                case 2:  // 全デバイスの利用を書込み禁止にする
                {
                    int value__;

                    // Mode 2 expects WriteProtect 1, Deny_Read 0, Deny_Write 1 and Start 4, with
                    // no restriction values present; apart from Deny_Read, which it deletes rather
                    // than writes, these are the values ReadOnlyUsbDevice writes.
                    RegistryUtility.ReadFromReg<int>(GlobalParams.USB_SETTINGS_PATH_2, "WriteProtect", out value__);
                    if (value__ != 1)
                    {
                        Message?.Invoke($"changing func:{func} WriteProtect");
                        return true;
                    }

                    RegistryUtility.ReadFromReg<int>(GlobalParams.USB_SETTINGS_PATH_1, "Deny_Read", out value__);
                    if (value__ != 0)
                    {
                        Message?.Invoke($"changing func:{func} Deny_Read");
                        return true;
                    }

                    RegistryUtility.ReadFromReg<int>(GlobalParams.USB_SETTINGS_PATH_1, "Deny_Write", out value__);
                    if (value__ != 1)
                    {
                        Message?.Invoke($"changing func:{func} Deny_Write");
                        return true;
                    }

                    RegistryUtility.ReadFromReg<int>(GlobalParams.SD_SETTINGS_PATH, "Start", out value__);
                    if (value__ != 4)
                    {
                        Message?.Invoke($"changing func:{func} Start");
                        return true;
                    }

                    var reg_values = new[]
                    {
                        "AllowAdminInstall", "AllowDeviceClasses", "AllowDeviceIDs", "DenyUnspecified"
                    };

                    foreach (var reg_name in reg_values)
                    {
                        if (RegistryUtility.ReadFromReg<int>(RESTRICTIONS_REG_PATH, reg_name, out value__))
                        {
                            Message?.Invoke($"changing func:{func} {reg_name}");
                            return true;
                        }
                    }

                    var reg_values_denied = new[] { "DetailText", "SimpleText" };
                    foreach (var reg_name in reg_values_denied)
                    {
                        string value_denied;
                        if (RegistryUtility.ReadFromReg(DENIED_POLICY_REG_PATH, reg_name, out value_denied))
                        {
                            Message?.Invoke($"changing func:{func} {reg_name}");
                            return true;
                        }
                    }

                    string value_allowDevicesClasses;
                    if (RegistryUtility.ReadFromReg(ALLOW_DEVICE_CLASSES_REG_PATH, "1", out value_allowDevicesClasses))
                    {
                        Message?.Invoke($"changing func:{func} 1");
                        return true;
                    }

                    string[] value_allowDevices;
                    if (GetValues(RESTRICTIONS_REG_PATH + @"\AllowDeviceIDs", out value_allowDevices))
                    {
                        Message?.Invoke($"changing func:{func} AllowDeviceIDs");
                        return true;
                    }

                    break;
                }
            }

            return false;
        }

        /// <summary>
        /// Dispatches USB mode func: 0 lifts the block, 1 blocks storage and 2 makes it read-only;
        /// any other value changes nothing. Only the Deny values go to rootReg, because the called
        /// methods write WriteProtect and Start to HKLM.
        /// </summary>
        public static void SetUsbFunc(int func, RegistryKey rootReg)
        {
            switch (func)
            {
                case 0:
                    ForbitUsbDevice(false, rootReg);
                    break;
                case 1:
                    ForbitUsbDevice(true, rootReg);                 //　USBストレージ禁止
                    break;
                case 2:
                    ReadOnlyUsbDevice(rootReg);                     // 書込み禁止
                    break;
            }
        }

        /// <summary>
        /// Writes the four USB values for blocked or unblocked mode: WriteProtect, Deny_Read and
        /// Deny_Write are 1 when forbit is set and 0 otherwise, and Start is 4 or 3. Each write has
        /// its own try, so one failure does not stop the rest.
        /// </summary>
        public static void ForbitUsbDevice(bool forbit, RegistryKey rootReg)
        {

            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(GlobalParams.USB_SETTINGS_PATH_2))
                {
                    key.SetValue("WriteProtect", forbit ? 1 : 0);
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke("Registry SetValue error: " + ex.ToString());
            }

            try
            {
                using (RegistryKey key = rootReg.CreateSubKey(GlobalParams.USB_SETTINGS_PATH_1))
                {
                    key.SetValue("Deny_Read", forbit ? 1 : 0);
                }

            }
            catch (Exception ex)
            {
                Message?.Invoke("Registry SetValue error: " + ex.ToString());
            }

            try
            {
                using (RegistryKey key = rootReg.CreateSubKey(GlobalParams.USB_SETTINGS_PATH_1))
                {
                    key.SetValue("Deny_Write", forbit ? 1 : 0);
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke("Registry SetValue error: " + ex.ToString());
            }

            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(GlobalParams.SD_SETTINGS_PATH))
                {
                    key.SetValue("Start", forbit ? 4 : 3);
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke("Registry SetValue error: " + ex.ToString());
            }
        }

        private static void ReadOnlyUsbDevice()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(GlobalParams.USB_SETTINGS_PATH_2))
                {
                    key.SetValue("WriteProtect", 1);
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke("Registry SetValue error: " + ex.ToString());
            }

            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(GlobalParams.USB_SETTINGS_PATH_1))
                {
                    key.SetValue("Deny_Read", 0);
                }

            }
            catch (Exception ex)
            {
                Message?.Invoke("Registry SetValue error: " + ex.ToString());
            }

            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(GlobalParams.USB_SETTINGS_PATH_1))
                {
                    key.SetValue("Deny_Write", 1);
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke("Registry SetValue error: " + ex.ToString());
            }

            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(GlobalParams.SD_SETTINGS_PATH))
                {
                    key.SetValue("Start", 4);
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke("Registry SetValue error: " + ex.ToString());
            }
        }


        /// <summary>
        /// Case-insensitive, order-sensitive comparison: the lists differ when their counts differ
        /// or when any pair at the same index differs. For example, ["a","B"] against ["A","b"] is
        /// unchanged, while ["a","b"] against ["b","a"] is changed. A null entry compares equal
        /// only to another null.
        /// </summary>
        public static bool IsListChanged(List<string> prevList, List<string> list)
        {
            if (prevList.Count == list.Count)
            {
                var result = false;
                for (int i = 0, j = prevList.Count; i < j; i++)
                {
                    if (string.Compare(prevList[i], list[i], true) != 0)
                    {
                        result = true;
                        break;
                    }
                }

                if (!result)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns no-proxy settings unless AppType is 1 and the registry server settings pass
        /// validation. In that case every proxy field is copied from GetServerInfosFromReg, which
        /// already left address and port at their defaults outside manual mode.
        /// </summary>
        public static HttpUtility.ProxySettings ProxyCheck()
        {
            HttpUtility.ProxySettings proxySettings = new HttpUtility.ProxySettings(false, "", 80, false, "", "");
            if (!CooperateWithManager())
                return proxySettings;

            ServerInfos serverInfos;
            if (GetServerInfosFromReg(out serverInfos))
            {
                // ProxySettings can be read here because GetServerInfosFromReg fills it whenever
                // it returns true.
                proxySettings.ProxyManual = serverInfos.ProxySettings.ProxyManual;
                
                proxySettings.ProxyAddress = serverInfos.ProxySettings.ProxyAddress;
                proxySettings.ProxyPort = serverInfos.ProxySettings.ProxyPort;
                proxySettings.ProxyAuthentication = serverInfos.ProxySettings.ProxyAuthentication;
                proxySettings.ProxyUser = serverInfos.ProxySettings.ProxyUser;
                proxySettings.ProxyPassword = serverInfos.ProxySettings.ProxyPassword;
            }

            return proxySettings;
        }


        /// <summary>
        /// Copies sourceFolder into destFolder recursively, files first and then each subfolder.
        /// File.Copy runs without overwrite, so an existing file of the same name throws. Nothing
        /// is caught here, so a failure partway leaves a partial copy.
        /// </summary>
        public static void CopyDirectory(string sourceFolder, string destFolder)
        {
            if (!Directory.Exists(destFolder))
            {
                Directory.CreateDirectory(destFolder);
            }

            string[] files = Directory.GetFiles(sourceFolder);
            string[] folders = Directory.GetDirectories(sourceFolder);

            foreach (string file in files)
            {
                string name = Path.GetFileName(file);
                string dest = Path.Combine(destFolder, name);
                File.Copy(file, dest);
            }

            foreach (string folder in folders)
            {
                string name = Path.GetFileName(folder);
                string dest = Path.Combine(destFolder, name);
                CopyDirectory(folder, dest);
            }
        }

        /// <summary>
        /// Writes key=value into the given INI section. The Win32 call's result is discarded, so a
        /// failed write goes unnoticed.
        /// </summary>
        public static void SetProfileValue(string section, string key, string value, string fileName)
        {
            WritePrivateProfileString(section, key, value, fileName);
        }

        /// <summary>
        /// Reads a value from the INI file into a 255-character buffer. With a null default, a
        /// missing key or file gives an empty string, and a longer value is cut to 254 characters.
        /// </summary>
        public static string GetProfileValue(string section, string key, string fileName)
        {
            var sb = new StringBuilder(255);

            GetPrivateProfileString(section, key, null, sb, 255, fileName);

            return sb.ToString();
        }
    }
}
