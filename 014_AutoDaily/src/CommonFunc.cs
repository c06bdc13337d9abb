using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Principal;
using AutoDailyDevKit;
using AutoDailyStorage;
using Newtonsoft.Json;

namespace AutoDaily
{
    /// <summary>
    /// AutoDaily の共通処理。AutoDailyDevKit.CommonFunc にあるものはそちらを呼ぶ。
    /// </summary>
    public static class CommonFunc
    {
        /// <summary>
        /// License.dll のライセンスキー検証 (License.dll はこのリポジトリにない)
        /// </summary>
        [DllImport("License.dll", CharSet = CharSet.Unicode, EntryPoint = "CheckLicenseKey")]
        private static extern bool CheckLicenseKey(string licenseKey, out bool expired, out long expiredCount, out long more30DaysCount);

        #region AutoDailyDevKit.CommonFunc と同じもの
        public static string AccountId
        {
            get { return AutoDailyDevKit.CommonFunc.AccountId; }
        }

        public static bool IsCloud
        {
            get { return AutoDailyDevKit.CommonFunc.IsCloud; }
        }

        public static string GetClientKey()
        {
            return AutoDailyDevKit.CommonFunc.GetClientKey();
        }

        public static string GetClientConnectionUrl()
        {
            return AutoDailyDevKit.CommonFunc.GetClientConnectionUrl();
        }

        public static string GetAccountName()
        {
            return AutoDailyDevKit.CommonFunc.GetAccountName();
        }

        public static void CopyDirectory(string sourceFolder, string destFolder)
        {
            AutoDailyDevKit.CommonFunc.CopyDirectory(sourceFolder, destFolder);
        }

        public static void SetProfileValue(string section, string key, string value, string fileName)
        {
            AutoDailyDevKit.CommonFunc.SetProfileValue(section, key, value, fileName);
        }

        public static bool GetInfoFromDownloadList(string textUrl, out DownloadListInfo info)
        {
            return AutoDailyDevKit.CommonFunc.GetInfoFromDownloadList(textUrl, out info);
        }
        #endregion

        public static bool IsAdministrator()
        {
            // Under UAC this is true only in an elevated process.
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        public static string GetExecutablePath(Process process)
        {
            // MainModule throws for processes this process can't open, for example a 64-bit
            // process from a 32-bit caller.
            return process.MainModule.FileName;
        }

        public static string GetUserDomain()
        {
            return Environment.UserDomainName;
        }

        /// <summary>
        /// PasoLog を終了させる指定 (HKLM の ExitPasoLog が 1) があるか
        /// </summary>
        public static bool CheckIfExitPasoLog()
        {
            // Only the exact value 1 requests the exit.
            return AutoDailyDevKit.CommonFunc.ReadFromReg<int>("ExitPasoLog") == 1;
        }

        /// <summary>
        /// 連携するアンチマルウェアをセキュリティセンター (WMI) で探す。見つかれば canUseFunction、
        /// スキャナ停止や定義ファイルの期限切れは errorType (ExAntimalwareUtil.DefErr) に立てる。
        /// </summary>
        public static void CheckExAntimalware(out bool canUseFunction, out int errorType, out string errorInfo)
        {
            // These defaults are what callers get when no matching product is found or when the
            // WMI query fails.
            canUseFunction = false;
            errorType = 0;
            errorInfo = "";
            try
            {
                using (var searcher = new ManagementObjectSearcher(@"root\SecurityCenter2", "SELECT displayName, productState FROM AntiVirusProduct"))
                {
                    foreach (var product in searcher.Get())
                    {
                        var name = product["displayName"] as string;
                        // Case-insensitive substring match. The first matching product decides
                        // every out value.
                        if (name == null || name.IndexOf(ExAntimalwareUtil.PRODUCT_NAME, StringComparison.OrdinalIgnoreCase) < 0)
                        {
                            continue;
                        }
                        var state = Convert.ToUInt32(product["productState"]);
                        canUseFunction = true;
                        // Shifting by 8 brings the second byte of productState down so it can be
                        // tested against the scanner-running flag.
                        if (((state >> 8) & (byte)WSC_SCANNER_SETTINGS.SCANNER_RUNNING) == 0)
                        {
                            errorType |= (int)ExAntimalwareUtil.DefErr.SCANNER_NOT_RUNNING;
                        }
                        // The lowest byte is tested against the signature flag.
                        if ((state & (byte)WSC_SIGNATURE_STATUS.OUT_OF_DATE) != 0)
                        {
                            errorType |= (int)ExAntimalwareUtil.DefErr.SIGNATURE_OUT_OF_DATE;
                        }
                        // X6 prints six hex digits, covering the bytes tested above.
                        errorInfo = $"{name} productState:0x{state:X6}";
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Error("CheckExAntimalware error", ex);
            }
        }

        /// <summary>
        /// LicenseInput が書いたライセンスキーを License.dll で検証する。キーがないか検証できなければ false。
        /// </summary>
        public static bool CheckLicense(out bool expired, out long expiredCount, out long more30DaysCount)
        {
            // expired starts as true, so a missing key or a failed call reports expired.
            expired = true;
            expiredCount = 0;
            more30DaysCount = 0;
            var licenseKey = AutoDailyDevKit.CommonFunc.ReadFromReg("LicenseKey");
            if (string.IsNullOrEmpty(licenseKey))
            {
                return false;
            }
            try
            {
                // If License.dll or its entry point is missing, this call throws. The catch below
                // then returns false with the defaults set above.
                return CheckLicenseKey(licenseKey, out expired, out expiredCount, out more30DaysCount);
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Error("License.dll error", ex);
                return false;
            }
        }

        /// <summary>
        /// 保存済みのユーザ設定。なければポリシーからの既定値を保存して返す。
        /// </summary>
        public static UserSettings ReadUserSettings(adjson.PolicyInfo policyInfo)
        {
            string userSettingsFilePath;
            var userSettings = TalviRia.CommonFunc.ReadUserSettings(out userSettingsFilePath);
            // Null means nothing was saved. The defaults are written immediately, so the next
            // start finds a file.
            var created = userSettings == null;
            if (created)
            {
                AutoDailyLogger.Log.Info("UserSettings not found, default settings are used");
                userSettings = UserSettings.GetDefault(policyInfo);
                WriteUserSettings(userSettings);
            }
            // スタンドアロン版: 管理者設定 (009 が適用した日時を LastDateTime に書く) が、ユーザ設定の作成、最後の変更または取り込みより後に
            // 適用されていれば、[IgnoreImporting] 以外の項目を取り込み、取り込んだ日時を LastDateTime にして保存する
            var adminSettings = GlobalSettings.CooperateWithServer ? null : AutoDailyDevKit.CommonFunc.DeserializeByPassword(new UserSettings(), AutoDailyDevKit.GlobalParams.AdminUserSettingsFilePath);
            // In server mode adminSettings is null, so nothing is imported. created forces the
            // import even when the fresh defaults carry a LastDateTime later than the admin
            // file's.
            if (adminSettings != null && (created || adminSettings.LastDateTime > userSettings.LastDateTime))
            {
                foreach (var property in typeof(UserSettings).GetProperties())
                {
                    // Properties marked [IgnoreImporting] keep the user's own value.
                    if (!Attribute.IsDefined(property, typeof(IgnoreImportingAttribute)))
                    {
                        property.SetValue(userSettings, property.GetValue(adminSettings, null), null);
                    }
                }
                // Now rather than adminSettings.LastDateTime. The same admin file is then imported
                // again only if it is reapplied later.
                userSettings.LastDateTime = DateTime.Now;
                WriteUserSettings(userSettings);
            }
            // Applies a server response that arrived before settings existed, then clears it so it
            // takes effect only once.
            SetPeriodExpired(userSettings, periodExpiredBeforeSettings);
            periodExpiredBeforeSettings = 0;
            return userSettings;
        }

        /// <summary>
        /// ユーザ設定を読む前 (起動時の Wi-Fi 情報送信) に受けたサーバの応答。ReadUserSettings が立てる
        /// </summary>
        private static int periodExpiredBeforeSettings;

        /// <summary>
        /// サーバの応答が 7 (体験版期限切れ) / 8 (ライセンス期限切れ) ならユーザ設定に立てて保存する
        /// </summary>
        public static void SetPeriodExpired(int ret)
        {
            // Before App sets User, the code is only remembered, and a later call overwrites an
            // earlier one.
            if (GlobalSettings.User == null)
            {
                periodExpiredBeforeSettings = ret;
                return;
            }
            SetPeriodExpired(GlobalSettings.User, ret);
        }

        private static void SetPeriodExpired(UserSettings userSettings, int ret)
        {
            if (ret == 7)
            {
                userSettings.DemoPeriodExpired = true;
            }
            else if (ret == 8)
            {
                userSettings.LicensePeriodExpired = true;
            }
            else
            {
                // Any other code neither changes nor saves the settings. These flags are never
                // cleared here.
                return;
            }
            WriteUserSettings(userSettings);
        }

        /// <summary>
        /// 設定でレポートデータを自動削除するとき、ElapsedMonthIfDeleteAutomatically か月以上前の日のエントリを削除する
        /// (RemoveSoftOperationInfo の日数は最新エントリの日から数える)
        /// </summary>
        public static void DeleteOldReportData(IManagerOperation manager)
        {
            var user = GlobalSettings.User;
            try
            {
                // If User is null, this throws, and the exception is only logged.
                if (user.DeleteAutomaticallyDailyReport)
                {
                    foreach (var latest in manager.GetSoftOperationInfoList(1))
                    {
                        // The day count is taken from the latest entry's date. For example, with
                        // the latest entry 10 days ago, a 1-month setting and a 30-day month, the
                        // argument is 20. It goes negative when the latest entry is older than the
                        // cutoff.
                        manager.RemoveSoftOperationInfo((latest.AccessTime.Date - DateTime.Today.AddMonths(-user.ElapsedMonthIfDeleteAutomatically)).Days);
                    }
                }
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Error("DeleteOldReportData error", ex);
            }
        }

        public static void WriteUserSettings(UserSettings userSettings)
        {
            string userSettingsFilePath;
            TalviRia.CommonFunc.WriteUserSettings(userSettings, out userSettingsFilePath);
        }

        /// <summary>
        /// SMTP のパスワードを含む SmtpInfoList 以外を記録する
        /// </summary>
        public static void LogUserSettings(UserSettings userSettings)
        {
            // Leaving SmtpInfoList out keeps SMTP passwords out of the log. Any new property
            // holding a secret needs the same exclusion.
            foreach (var property in typeof(UserSettings).GetProperties().Where(p => p.Name != nameof(UserSettings.SmtpInfoList)))
            {
                AutoDailyLogger.Log.Info($"[{property.Name}]:{JsonConvert.SerializeObject(property.GetValue(userSettings, null))}");
            }
        }

        /// <summary>
        /// 監視 DLL 用のアプリケーション実行制御ファイル。規則の元になる設定はポリシーにないため、空の規則を書く。
        /// </summary>
        public static void MakeExecCtrlDat()
        {
            // Each segment gets its own lists, so no two segments share an instance, and they
            // serialize as [] rather than null.
            Func<SegmentInfo> empty = () => new SegmentInfo { WarnAndReportList = new List<string>(), StopAndReportList = new List<string>(), OnlyReportList = new List<string>() };
            var info = new ExecCtrlInfo { FileSegmentInfo = empty(), PathSegmentInfo = empty(), HashSegmentInfo = empty() };
            File.WriteAllText(GlobalParams.ExecCtrlDatPath, JsonConvert.SerializeObject(info));
        }

        /// <summary>
        /// 監視 DLL 用の印刷制御ファイルをユーザ設定から書く
        /// </summary>
        public static void MakePrintCtrlDat()
        {
            var us = GlobalSettings.User;
            long maxMonochromePrintNum, maxColorPrintNum;
            // TryParse leaves 0 when the text is empty, null or not a number.
            long.TryParse(us.MaxMonochromePrintNum, out maxMonochromePrintNum);
            long.TryParse(us.MaxColorPrintNum, out maxColorPrintNum);
            // WatermarkSettingList stays null when the user has no watermark list. The other lists
            // are passed on as they are.
            var info = new PrintCtrlInfo
            {
                Version = 1,
                ExceptKeyWordList = us.KeywordExclusionList,
                ExceptPrinterList = us.PrinterExclusionList,
                DoWatermarkPrint = us.DoWatermarkPrint,
                WatermarkSettingList = us.WatermarkPrintInfoList?.Select(w => new WatermarkSetting { PrintPosition = w.PrintPosition, Text = w.Text, FontColor = w.FontColor }).ToList(),
                MonochromePrintNum = us.MonochromePrintNum,
                ColorPrintNum = us.ColorPrintNum,
                MaxMonochromePrintNum = maxMonochromePrintNum,
                MaxColorPrintNum = maxColorPrintNum,
                ActionWhenMax = us.ActionWhenMax,
                MailWhenMax = us.MailWhenMax ? 1 : 0,
                ForceWatermark = us.ForceWatermark,
                ForceWatermarkText = us.ForceWatermarkText,
                MonochromePrinterNameList = us.MonochromePrinterNameList,
            };
            File.WriteAllText(GlobalParams.PrintCtrlDatPath, JsonConvert.SerializeObject(info));
        }

        /// <summary>
        /// サーバ設定画面 (017) を開き、登録されたら (終了コード 0 以外) true
        /// </summary>
        public static bool LaunchServerSettingExe()
        {
            int exitCode;
            // Both conditions are needed: the launch must succeed and the exit code must be
            // non-zero. Exit code 0 means the window was closed without registering.
            return AutoDailyDevKit.CommonFunc.LaunchExe(out exitCode, GlobalParams.ServerSettingExePath, $"\"{GlobalParams.REG_PATH}\" false false") && exitCode != 0;
        }

        /// <summary>
        /// スタンドアロン版の状態 (1: デバイス設定の復元開始、2: 復元済み)。送信先の命令はこのリポジトリにないため記録のみ。
        /// </summary>
        public static void SendStandAloneInfoProc(int state)
        {
            AutoDailyLogger.Log.Info($"StandAloneInfo:{state}");
        }

        public static string GetUrlForUpdate()
        {
            // Plain concatenation, so UpdatePath must end with a slash.
            return AutoDailyDevKit.GlobalParams.UpdatePath + "downloadList.txt";
        }

        /// <summary>
        /// 件名テンプレートの挿入文字列 (GlobalParams.TitleTemplateDictionary) を置き換える
        /// </summary>
        public static string ReplaceTitleTemplate(string template, DateTime dateTime)
        {
            var d = GlobalParams.TitleTemplateDictionary;
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            // Only these six are replaced; %DOCUMENTNAME% and %PRINTERNAME% are left for print
            // time. Replace is ordinal and case-sensitive, so %username% stays as written.
            // Invariant culture keeps "/" and ":" literal. Under another culture they would become
            // the local separators. A null template or a removed dictionary entry throws.
            return template
                .Replace(d[MenuItemCommandType.ADD_USER_NAME], Environment.UserName)
                .Replace(d[MenuItemCommandType.ADD_COMPUTER_NAME], Environment.MachineName)
                .Replace(d[MenuItemCommandType.ADD_DOMAIN_NAME], Environment.UserDomainName)
                .Replace(d[MenuItemCommandType.ADD_DATE], dateTime.ToString("yyyy/MM/dd", culture))
                .Replace(d[MenuItemCommandType.ADD_MONTH], dateTime.ToString("yyyy/MM", culture))
                .Replace(d[MenuItemCommandType.ADD_TIME], dateTime.ToString("HH:mm", culture));
        }
    }

    public static class StringExtensions
    {
        /// <summary>
        /// バージョン文字列 (x.y.z.w) として other より新しいか。読めなければ false。
        /// </summary>
        public static bool IsNewerVersionThan(this string version, string other)
        {
            Version v, o;
            return Version.TryParse(version, out v) && Version.TryParse(other, out o) && v > o;
        }
    }
}
