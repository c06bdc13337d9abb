using System.Collections.Generic;
using AutoDaily.Properties;

namespace AutoDaily
{
    /// <summary>
    /// AutoDaily の定数とパス。共通のものは AutoDailyDevKit.GlobalParams から取る。
    /// フォルダのパスは "\" で終わる。
    /// </summary>
    public static class GlobalParams
    {
        /// <summary>
        /// static readonly rather than const, so code that branches on it is still compiled.
        /// </summary>
        public static readonly bool DevelopMode = false;

        public static string ProductName
        {
            get { return AutoDailyDevKit.GlobalParams.ProductName; }
        }

        public static string REG_PATH
        {
            get { return AutoDailyDevKit.GlobalParams.REG_PATH; }
        }

        #region 日時の書式
        public static string DATE_TIME_FORMAT
        {
            get { return AutoDailyDevKit.GlobalParams.DATE_TIME_FORMAT; }
        }

        public static string DATE_TIME_FORMAT2
        {
            get { return AutoDailyDevKit.GlobalParams.DATE_TIME_FORMAT2; }
        }

        public static string DATE_TIME_SQLITE_FORMAT
        {
            get { return AutoDailyDevKit.GlobalParams.DATE_TIME_SQLITE_FORMAT; }
        }

        public static string YEAR_MONTH_DAY_SQLITE_FORMAT
        {
            get { return AutoDailyDevKit.GlobalParams.YEAR_MONTH_DAY_SQLITE_FORMAT; }
        }
        #endregion

        #region ライセンス
        /// <summary>
        /// License.dll の MD5 (秘密の値のためプレースホルダ)
        /// </summary>
        public static readonly string LICENSE_DLL_HASH = "<LICENSE_DLL_HASH>";

        /// <summary>
        /// InstancePath is concatenated directly, so it must end with a separator.
        /// </summary>
        public static string LicenseDllPath
        {
            get { return AutoDailyDevKit.GlobalParams.InstancePath + "License.dll"; }
        }

        public static string LicenseInputExePath
        {
            get { return AutoDailyDevKit.GlobalParams.InstancePath + "LicenseInput.exe"; }
        }

        public static string ServerSettingExePath
        {
            get { return AutoDailyDevKit.GlobalParams.InstancePath + "CALVETO.ServerSetting.exe"; }
        }
        #endregion

        #region パス
        /// <summary>
        /// Every path built from this folder relies on the trailing separator described in the
        /// class summary.
        /// </summary>
        public static string SettingFolderPath
        {
            get { return AutoDailyDevKit.GlobalParams.SettingFolderPath; }
        }

        public static string LogFolderPath
        {
            get { return AutoDailyDevKit.GlobalParams.LogFolderPath; }
        }

        public static string UserStoragePath
        {
            get { return AutoDailyDevKit.GlobalParams.UserStoragePath; }
        }

        public static string DefaultPolicyFilePath
        {
            get { return AutoDailyDevKit.GlobalParams.DefaultPolicyFilePath; }
        }

        public static string GmailOAuthInfoFilePath
        {
            get { return AutoDailyDevKit.GlobalParams.InstancePath + "gmailOAuthInfo.dat"; }
        }

        public static string MonitorAppPath
        {
            // Stored in the log folder, unlike the other .dat files, which live in the setting
            // folder.
            get { return LogFolderPath + "monitorApp.dat"; }
        }

        public static string ExecCtrlDatPath
        {
            get { return SettingFolderPath + "execCtrl.dat"; }
        }

        public static string PrintCtrlDatPath
        {
            get { return SettingFolderPath + "printCtrl.dat"; }
        }

        public static string AdminMessageStoragePath
        {
            get { return SettingFolderPath + "AdminMessage.sqlite"; }
        }

        /// <summary>
        /// メール送信履歴 (1 行 1 件: 送信日時,レポート種類,メッセージ)
        /// </summary>
        public static string MailLogFilePath
        {
            get { return SettingFolderPath + "mailLog.csv"; }
        }

        public static string PrinterStoragePath
        {
            get { return SettingFolderPath + "PrinterLog.sqlite"; }
        }

        public static string UsbOperationFolderPath
        {
            // The same folder that TalviRia reads, so both read and write the same yyyyMMdd.dat
            // files.
            get { return TalviRia.GlobalParams.UsbOperationFolderPath; }
        }

        public static string PrivateInfosFilePath
        {
            get { return SettingFolderPath + "privateInfos.dat"; }
        }
        #endregion

        #region メールスロット
        /// <summary>
        /// Must match the name the main app's receiving mailslot is created with.
        /// </summary>
        public static readonly string SHOW_APP_MAILSLOT_NAME = @"\\.\mailslot\CALVETO.MainApp\ShowApp";

        public static string NOTIFY_USB_WPD_CHANGE_MAILSLOT_NAME
        {
            get { return AutoDailyDevKit.GlobalParams.NOTIFY_USB_WPD_CHANGE_MAILSLOT_NAME; }
        }
        #endregion

        /// <summary>
        /// 個人情報検索の間隔[ms] (1 日)
        /// </summary>
        public static readonly int PRIVATE_INFO_CHECK_INTERVAL = 24 * 60 * 60 * 1000;

        #region CSV の見出しと表示名
        /// <summary>
        /// Column order must match the fields of each mailLog.csv line: sent time, report type,
        /// message.
        /// </summary>
        public static string[] MAIL_LOG_TITLE_ARRAY
        {
            // A getter rather than a field. Each call builds a new array in the UI culture current
            // at that moment, so a caller that modifies it affects no one else.
            get { return new[] { Resources.UiTextProcessedDateTime, Resources.UiTextType, Resources.UiTextMessage }; }
        }

        public static string[] PRINTER_LOG_TITLE_ARRAY
        {
            get
            {
                // The header order is the column order of the export. Keep it aligned with the
                // values written for each row.
                return new[] { Resources.UiTextPrintTime, Resources.UiTextDocumentName, Resources.UiTextPageNum,
                    Resources.UiTextWatermark, Resources.UiTextPrinterName, Resources.UiTextPaperSize, Resources.UiTextColor, Resources.UiTextPrintSide, Resources.UiTextAppName };
            }
        }

        public static string[] USB_LOG_TITLE_ARRAY
        {
            get
            {
                // Same rule as PRINTER_LOG_TITLE_ARRAY: the header order must follow the values
                // written for each USB log row.
                return new[] { Resources.UiTextUsbOperationTime, Resources.UiTextType, Resources.UiTextDriveLetter,
                    Resources.UiTextFileName, Resources.UiTextVenderName, Resources.UiTextProductName, Resources.UiTextSerialNum, Resources.UiTextDescription };
            }
        }

        /// <summary>
        /// EnumReportType の順
        /// </summary>
        public static string[] REPORT_TYPE_ARRAY
        {
            // Indexed by EnumReportType value, so entries must stay in that enum's order, and a
            // new report type needs a new entry here.
            get { return new[] { Resources.UiTextDailyReport, Resources.UiTextWeeklyReport, Resources.UiTextMonthlyReport }; }
        }
        #endregion

        /// <summary>
        /// 件名テンプレートに挿入する文字列。送信時に CommonFunc.ReplaceTitleTemplate が置き換える
        /// (文書名とプリンタ名は印刷時のもの)。
        /// </summary>
        public static readonly IDictionary<MenuItemCommandType, string> TitleTemplateDictionary = new Dictionary<MenuItemCommandType, string>
        {
            { MenuItemCommandType.ADD_USER_NAME, "%USERNAME%" },
            { MenuItemCommandType.ADD_COMPUTER_NAME, "%COMPUTERNAME%" },
            { MenuItemCommandType.ADD_DOMAIN_NAME, "%USERDOMAIN%" },
            { MenuItemCommandType.ADD_DATE, "%DATE%" },
            { MenuItemCommandType.ADD_MONTH, "%MONTH%" },
            { MenuItemCommandType.ADD_TIME, "%TIME%" },
            { MenuItemCommandType.ADD_DOCUMENT_NAME, "%DOCUMENTNAME%" },
            { MenuItemCommandType.ADD_PRINTER_NAME, "%PRINTERNAME%" },
        };
    }
}
