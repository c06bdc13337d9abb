/*
 * Decides whether the installed application needs repair and, if so, downloads, verifies and runs
 * an updater package. Execute first requires a client key in the registry, and it stops when the
 * recovery info XML records today's date. It then compares DLL file versions with the main
 * executable. Only if those match does it watch the required processes for about five minutes.
 * When either check fails, it fetches a download list, downloads the listed archive into the
 * recovery folder and extracts it. It then compares the MD5 of the extracted updater with the
 * list, runs the updater silently, and records the date and the prior version. Helpers return -1
 * on a handled failure and rethrow exceptions, which Execute turns into -2.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

using log4net;
using Ionic.Zip;

using RecoveryTool.Utilities;
using Path = System.IO.Path;

#pragma warning disable CS1591

namespace RecoveryTool.UpdateCheck
{
    internal class Function : IFunction
    {
        private readonly ILog logger = LogManager.GetLogger(Constants.Log.recoveryLogger);
        /// <summary>
        /// These file names are skipped in the version comparison. List.Contains matches them
        /// exactly, including case.
        /// </summary>
        private readonly List<string> excludeModuleList = new List<string>
        {
            "CALVETO.MonitorApp.dll",
            "CALVETO.MonitorApp64.dll"
        };

        /// <summary>
        /// Returns 3 when the tool already recovered today. Returns -1 when the recovery info lacks
        /// a date, the extracted updater is missing or the hash differs, and -2 on any exception.
        /// Every other path returns 0, including a missing client key, passing checks, a download
        /// or unzip that returns -1, and a completed update.
        /// </summary>
        public int Execute()
        {
            try
            {

                string clientKey;
                // A missing client key is not treated as an error; the check ends with 0.
                if (!Registry.GetValue(Constants.Registry.keyClientKey, Registry.Subkey.LocalMachine, out clientKey))
                {
                    logger.Info(" The update check ends because the clientkey does not exist.");
                    return 0;
                }

                Dictionary<string, string> recoveryInfoDic = null;
                // Without a recovery info file, the date check is skipped and the checks below
                // run.
                if (File.Exists(Constants.File.recoveryInfoFilePath))
                {
                    var recoveryInfo = XElement.Load(Constants.File.recoveryInfoFilePath);
                    recoveryInfoDic = new Dictionary<string, string>();
                    foreach (var e in recoveryInfo.Elements())
                    {
                        // Add throws on a repeated element name, which ends Execute with -2.
                        recoveryInfoDic.Add(e.Name.LocalName, e.Value);
                    }
                    string value;
                    if (recoveryInfoDic.TryGetValue(Constants.File.recoveryInfoKeyDate, out value))
                    {
                        // Calendar days are compared in local time, and the stored text is parsed
                        // with the current culture. A date written earlier today returns 3, while
                        // yesterday's date continues. An unparsable value throws and yields -2.
                        if (DateTime.Now.Date == DateTime.Parse(value).Date)
                        {
                            logger.Info(" Already recovered today");
                            return 3;
                        }
                    }
                    else
                    {
                        logger.Error(" Recovery information could not be obtained normally");
                        return -1;
                    }
                }

                string basePath;
                // basePath is the same recovery folder that FileDownload saves into, so the
                // archive and its extraction folder sit side by side.
                basePath = Path.Combine(Constants.Registry.InstallPath(), Constants.Application.recoveryFolder);

                string mainAppCurrentVersion;
                // The || short-circuits: when versions differ, the process watch is skipped and
                // the update starts at once. CheckFileVersion must run first, because it fills
                // mainAppCurrentVersion, which is saved after the update.
                if (CheckFileVersion(out mainAppCurrentVersion) != 0 || CheckAppProcess() != 0)
                {
                    string downloadFile;
                    string[] downloadInfo;
                    // A -1 from FileDownload or Unzip skips the update, and Execute still returns
                    // 0.
                    if (FileDownload(out downloadFile, out downloadInfo) == 0)
                    {
                        string unzipFolder;
                        if (Unzip(downloadFile, basePath, out unzipFolder, Constants.File.unzipPassword) == 0)
                        {
                            // The updater is expected inside the extraction folder under the
                            // listed name minus the zip extension. For example, if extensionZip is
                            // ".zip" and the list names setup.exe.zip, the path is
                            // basePath\setup.exe\setup.exe.
                            string downloadFilePath = Path.Combine(basePath, unzipFolder, downloadInfo[(int)Constants.File.DownloadListInfo.FileName].Substring(0, downloadInfo[(int)Constants.File.DownloadListInfo.FileName].Length - Constants.File.extensionZip.Length));
                            if (!File.Exists(downloadFilePath))
                            {
                                logger.Error(string.Format(" Update file does not exist. path [{0}]", Path.Combine(basePath, unzipFolder)));
                                return -1;
                            }

                            logger.Info(" download File hash check start");
                            StringBuilder hashStr = new StringBuilder();
                            using (FileStream fs = File.Open(downloadFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                                // Each of the 16 MD5 bytes becomes two lowercase hex digits,
                                // giving a 32-character string.
                                foreach (byte b in MD5.Create().ComputeHash(fs))
                                {
                                    hashStr.Append(b.ToString("x2"));
                                }
                            }
                            // CompareTo is case-sensitive, so the hash in the list must be
                            // lowercase hex to match.
                            if (hashStr.ToString().CompareTo(downloadInfo[(int)Constants.File.DownloadListInfo.Hash]) == 0)
                            {
                                logger.Info("  The hash value of the download file matches");
                            }
                            else
                            {
                                logger.Error(string.Format("  Download file hash values do not match. expect [{0}] actual [{1}]", downloadInfo[(int)Constants.File.DownloadListInfo.Hash], hashStr.ToString()));
                                return -1;
                            }
                            logger.Info(" download File hash check complete");

                            logger.Info(" Updater execution start");
                            // The updater runs directly, without the shell, with "/S" followed by
                            // the recovery option, and no console window.
                            Process process = Process.Start(new ProcessStartInfo
                            {
                                FileName = downloadFilePath,
                                Arguments = string.Format("{0} {1}", "/S", Constants.Application.updatorOptionRecovery),
                                CreateNoWindow = true,
                                UseShellExecute = false
                            });
                            // This blocks with no timeout until the updater exits; its exit code
                            // is not read.
                            process.WaitForExit();
                            logger.Info(" Updater execution completed successfully");
                            // The version saved is the one read before the updater ran. The short
                            // date string is what the parse above reads back on the next run.
                            recoveryInfoDic = new Dictionary<string, string>
                                {
                                    { Constants.File.recoveryInfoKeyDate, DateTime.Now.ToShortDateString() },
                                    { Constants.File.recoveryInfoKeyVersion, mainAppCurrentVersion }
                                };
                            // Each key becomes a child element of the root, which is the shape the
                            // load above reads back through LocalName.
                            var recoveryInfo = new XElement(Constants.File.recoveryInfoXmlRoot, recoveryInfoDic.Select(keyValue => new XElement((XName)keyValue.Key, keyValue.Value)));
                            recoveryInfo.Save(Constants.File.recoveryInfoFilePath);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Every exception from the helpers ends here, including ones they rethrow.
                logger.Fatal(e.ToString());
                return -2;
            }
            return 0;
        }

        /// <summary>
        /// Sets the out value to the main executable's version before comparing anything. Returns
        /// -1 at the first compared DLL whose FileVersion differs from it, otherwise 0.
        /// </summary>
        private int CheckFileVersion(out string mainAppCurrentVersion)
        {
            mainAppCurrentVersion = string.Empty;
            List<string> files = new List<string>();
            try
            {
                logger.Info(" File version chek start");
                var version = FileVersionInfo.GetVersionInfo(Path.Combine(Constants.Registry.InstallPath(), Constants.Application.appMainExe));
                mainAppCurrentVersion = version.FileVersion;
                logger.Info(string.Format("  {0} fileversion : {1}", Constants.Application.appMainExe, mainAppCurrentVersion));

                // Only names starting with one of the pattern's three prefixes are gathered, from
                // the install folder and its service folder. A missing service folder makes
                // GetFiles throw, and that reaches Execute.
                var reg = new Regex(@"(^AD|^CALVETO|^TH)");
                files.AddRange(Directory.GetFiles(Constants.Registry.InstallPath()).Where(x => reg.IsMatch(Path.GetFileName(x))).ToArray());
                files.AddRange(Directory.GetFiles(Path.Combine(Constants.Registry.InstallPath(), Constants.Application.serviceFolder)).Where(x => reg.IsMatch(Path.GetFileName(x))).ToArray());

                string extension;
                string checkVersion;
                foreach (var file in files)
                {
                    extension = Path.GetExtension(file);
                    if (File.Exists(file) &&
                        !excludeModuleList.Contains(Path.GetFileName(file)) &&
                        extension.Equals(Constants.File.extensionDll) && !extension.Equals(Constants.File.extensionExe))
                    {
                        checkVersion = FileVersionInfo.GetVersionInfo(file).FileVersion;
                        logger.Info(string.Format("  check file [{0}] ver [{1}]", file, checkVersion));
                        if (!mainAppCurrentVersion.Equals(checkVersion))
                        {
                            logger.Error("There was a problem with the version of the file to check.");
                            return -1;
                        }
                    }
                }
                logger.Info("  There is no problem with the file version to be checked.");
            }
            catch
            {
                // The exception is rethrown unchanged, so Execute's handler logs it and returns
                // -2.
                throw;
            }

            logger.Info(" File version chek complete");
            return 0;
        }

        /// <summary>
        /// Polls about once a minute. Returns -1 only when the last process check found a required
        /// process missing, otherwise 0.
        /// </summary>
        private int CheckAppProcess()
        {
            try
            {
                logger.Info(" Process check start");

                string description;
                // The session state at the start decides whether the first timed check only
                // records a newly appeared session.
                bool preCheckResult = Win32Native.ActiveSessionExist(out description);
                logger.Info(string.Format("   {0}", description));

                // With a session present from the start, five checks run at about minutes 1 to 5.
                // If no session exists at first and one appears at check 2, that check only
                // records it and raises the limit to 6, so checks 3 to 6 examine processes.
                // preCheckResult never goes back to false, so the limit grows at most once.
                int maximumHealthCheck = 5;
                int currentHealthCheck = 1;
                bool isProcessExitError = false;
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                while (true)
                {
                    // The 1 ms sleep keeps the loop from spinning at full CPU while it waits for
                    // the 60-second mark.
                    System.Threading.Thread.Sleep(1);
                    if (stopwatch.ElapsedMilliseconds > 60000)
                    {
                        logger.Info("  check count: " + currentHealthCheck);
                        try
                        {
                            //process起動チェック
                            if (Win32Native.ActiveSessionExist(out description))
                            {
                                if (!preCheckResult)
                                {
                                    logger.Info(string.Format("   {0}", description));
                                    preCheckResult = true;
                                    maximumHealthCheck++;
                                }
                                else
                                {
                                    // The flag is reset on each process check, so only the latest
                                    // one decides the result. Checks that find no session leave
                                    // the flag unchanged.
                                    isProcessExitError = false;
                                    if (Process.GetProcessesByName("CALVETO.MainApp").Length == 0)
                                    {
                                        logger.Warn("   CALVETO.MainApp is not start");
                                        isProcessExitError = true;
                                    }
                                    if (Process.GetProcessesByName("CALVETO.Service").Length == 0)
                                    {
                                        logger.Warn("   CALVETO.Service is not start");
                                        isProcessExitError = true;
                                    }
                                    if (Process.GetProcessesByName("CALVETO.Service.Monitor").Length == 0)
                                    {
                                        logger.Warn("   CALVETO.Service.Monitor is not start");
                                        isProcessExitError = true;
                                    }
                                }
                            }
                            else
                            {
                                logger.Info(string.Format("   {0}", description));
                            }
                        }
                        catch (Exception e)
                        {
                            // A check that throws is logged and counts as neither a pass nor a
                            // failure; the flag keeps its previous value.
                            logger.Error(string.Format("   {0}", e.Message));
                        }

                        // Reaching the limit ends the watch. Earlier missing processes do not
                        // matter if the last check found all three running.
                        if (currentHealthCheck >= maximumHealthCheck)
                        {
                            if (isProcessExitError)
                            {
                                return -1;
                            }
                            break;
                        }
                        currentHealthCheck++;
                        // Restarting the stopwatch makes the next check wait another full minute
                        // from now.
                        stopwatch.Restart();
                    }
                }
                logger.Info("  The process to be checked has start normally");
            }
            catch
            {
                throw;
            }
            logger.Info(" Process check complete");
            return 0;
        }

        /// <summary>
        /// Fetches the delimited download list, then the file it names, and saves that file into
        /// the recovery folder. Returns -1 for a non-200 status, an empty or malformed list, or an
        /// unacceptable file name.
        /// </summary>
        private int FileDownload(out string downloadFile, out string[] downloadList)
        {
            downloadFile = "";
            // The array is pre-sized to the number of DownloadListInfo names, so the out value has
            // a slot for each field even when -1 is returned before parsing.
            downloadList = new string[Enum.GetNames(typeof(Constants.File.DownloadListInfo)).Length];

            try
            {
                logger.Info(" DownloadList download start");
                var requestDownloadListUrl = new UriBuilder(new Uri(Constants.Application.RecoveryDownloadUrl()));
                // Only the path of the configured URL is replaced; the scheme, host and port are
                // kept.
                requestDownloadListUrl.Path = Constants.Application.recoveryDownloadUrlBasePath + Constants.File.downloadList;

                // .Result blocks this thread until the request finishes. A network failure
                // surfaces as an exception that is rethrown to Execute.
                using (HttpResponseMessage response = Http.Client.GetAsync(requestDownloadListUrl.Uri.ToString()).Result)
                {
                    // Only status 200 counts as success; any other code, including other 2xx
                    // codes, returns -1.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        string content = response.Content.ReadAsStringAsync().Result;
                        if (string.IsNullOrEmpty(content))
                        {
                            logger.Error("  There is no content in the download list");
                            return -1;
                        }
                        downloadList = content.Split(Constants.Application.downloadListDelimiter);
                        // The list must split into exactly one field per DownloadListInfo name.
                        // For example, if the enum held only FileName and Hash, content with three
                        // fields would be rejected.
                        if (downloadList.Length != Enum.GetNames(typeof(Constants.File.DownloadListInfo)).Length)
                        {
                            logger.Error("  The contents of the download list are invalid");
                            return -1;
                        }
                    }
                    else
                    {
                        logger.Error(string.Format("  Communication error in DownloadList acquisition process. http response status [{0}]", (int)response.StatusCode));
                        return -1;
                    }
                }
                logger.Info(" DownloadList download complete");

                string listedFileName = downloadList[(int)Constants.File.DownloadListInfo.FileName];
                // The name must be a bare file name. Empty names, invalid characters, any
                // directory part, and "." or ".." are rejected, so downloadFile lands directly in
                // the recovery folder.
                if (string.IsNullOrEmpty(listedFileName) ||
                    listedFileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ||
                    listedFileName != Path.GetFileName(listedFileName) ||
                    listedFileName == "." || listedFileName == "..")
                {
                    logger.Error(string.Format("  The file name in the download list is invalid. file [{0}]", listedFileName));
                    return -1;
                }

                //更新モジュールダウンロード処理
                downloadFile = Path.Combine(Constants.Registry.InstallPath(), Constants.Application.recoveryFolder, listedFileName);

                logger.Info(" File download start");
                // The same builder is reused; only its path changes, to point at the listed file.
                requestDownloadListUrl.Path = Constants.Application.recoveryDownloadUrlBasePath + downloadList[(int)Constants.File.DownloadListInfo.FileName];
                using (HttpResponseMessage response = Http.Client.GetAsync(requestDownloadListUrl.Uri.ToString()).Result)
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        using (HttpContent content = response.Content)
                        {
                            using (Stream input = content.ReadAsStreamAsync().Result)
                            {
                                // FileMode.Create overwrites an earlier download of the same name.
                                using (FileStream output = File.Open(downloadFile, FileMode.Create))
                                {
                                    input.CopyTo(output);
                                }
                            }
                        }
                        logger.Info("  The file was successfully downloaded");
                    }
                    else
                    {
                        logger.Error(string.Format("  Communication error in file download process. http response status [{0}]", (int)response.StatusCode));
                        return -1;
                    }
                }
                logger.Info(" File download complete");
            }
            catch
            {
                throw;
            }

            return 0;
        }

        /// <summary>
        /// Extracts the archive into a folder under unzipPath named after the archive. Returns -1
        /// when the name does not end with the zip extension.
        /// </summary>
        private int Unzip(string filePath, string unzipPath, out string unzipFolder, string password = null)
        {
            unzipFolder = "";
            try
            {
                logger.Info(" File unzip start");
                if (!filePath.EndsWith(Constants.File.extensionZip))
                {
                    logger.Error(string.Format("  It may not be a zip file. file[{0}]", filePath));
                    return -1;
                }

                unzipFolder = Path.GetFileName(filePath).Substring(0, Path.GetFileName(filePath).Length - Constants.File.extensionZip.Length);
                using (var zip = ZipFile.Read(filePath))
                {
                    // A null or empty password leaves the archive to be read without one.
                    if (!string.IsNullOrEmpty(password))
                    {
                        zip.Password = password;
                    }
                    // Files left by an earlier extraction are overwritten without prompting.
                    zip.ExtractAll(Path.Combine(unzipPath, unzipFolder), ExtractExistingFileAction.OverwriteSilently);
                }
                logger.Info("  The file was unzip successfully");
            }
            catch
            {
                throw;
            }

            logger.Info(" File unzip complete");
            return 0;
        }
    }
}
