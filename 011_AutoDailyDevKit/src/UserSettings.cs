/*
 * Extends the configurable settings with runtime state (previous run times, daily print counts,
 * do-not-show-again flags) and administrator options, and builds or refreshes them from a
 * PolicyInfo. GetDefault creates a complete object from policy values plus fixed defaults.
 * Update(PolicyInfo) later overwrites only policy-driven fields on an existing object, keeping
 * entries with Must false, the title templates when s0130 is not 1, and the chosen send-time mode
 * when s0121 is 0. Shared private helpers apply report flags, titles, send time and admin options
 * the same way in both paths. The constructor sets only runtime fields and leaves the configurable
 * lists null until GetDefault fills them.
 */
using adjson;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

namespace AutoDailyDevKit
{
    /// <summary>
    /// 保存データ用クラス
    /// UserSettings.csで取得、格納するパラメータを管理するクラス
    /// <attention> プロパティ追加時はCreateUserSettings()メソッドも修正する</attention>
    /// </summary>
    public class UserSettings : ConfigurableUserSettings
    {
        /// <summary>
        /// 前回起動時の日時
        /// </summary>
        [IgnoreImporting]
        public DateTime PrevDateTime { get; set; }

        /// <summary>
        /// 前回メール送信時刻（1日過ぎた場合メール送信するため）
        /// </summary>
        [IgnoreImporting]
        public DateTime PrevDayMailSendTime { get; set; }

        /// <summary>
        /// 当日のモノクロ印刷枚数
        /// </summary>
        [IgnoreImporting]
        public int MonochromePrintNum { get; set; }

        /// <summary>
        /// 当日のカラー印刷枚数
        /// </summary>
        [IgnoreImporting]
        public int ColorPrintNum { get; set; }

        /// <summary>
        ///テクスチャEXAと連携するための情報
        /// </summary>
        [XmlIgnore]
        [IgnoreImporting]
        public string Comment { get; set; }

        /// <summary>
        /// テクスチャEXAコメント日時（印刷者のチームID等テクスチャEXAから取得した情報を印刷物に印字するため）
        /// </summary>
        [XmlIgnore]
        [IgnoreImporting]
        public DateTime CommentDateTime { get; set; }

        /// <summary>
        /// 日報、週報、月報メール送信失敗時のメッセージを「次回から表示しない」をチェックしたか？
        /// </summary>
        [IgnoreImporting]
        public bool[] NoShowDialogBoxAnymore { get; set; }

        /// <summary>
        /// 前回OS起動時刻（テクスチャEXAアンチウイルスチェック用）
        /// </summary>
        [IgnoreImporting]
        public DateTime LastBootDateTime { get; set; }

        /// <summary>
        /// 3週間以上テクスチャEXAアンチウイルスからの連携情報が無い場合のメッセージ表示を「次回から表示しない」にするかどうか
        /// </summary>
        [IgnoreImporting]
        public bool NoShowExAntimalwareOverThreeWeeksDialogBoxAnymore { get; set; }

        /// <summary>
        /// 4週間以上テクスチャEXAアンチウイルスからの連携情報が無い場合のメッセージ表示を「次回から表示しない」にするかどうか
        /// </summary>
        [IgnoreImporting]
        public bool NoShowExAntimalwareOverFourWeeksDialogBoxAnymore { get; set; }

        //
        // 管理者用設定
        //
        /// <summary>
        /// 印刷物に強制的に透かし印字
        /// </summary>
        public bool ForceWatermark { get; set; }

        /// <summary>
        /// 印刷物への負荷透かし印字文言
        /// </summary>
        public string ForceWatermarkText { get; set; }

        /// <summary>
        /// タスクトレイアイコンを非表示にするかどうか
        /// </summary>
        public bool HideTaskTrayIcon { get; set; }

        /// <summary>
        /// 1日の最大モノクロ印刷枚数
        /// </summary>
        public string MaxMonochromePrintNum { get; set; }

        /// <summary>
        /// 1日の最大カラー印刷枚数
        /// </summary>
        public string MaxColorPrintNum { get; set; }

        /// <summary>
        /// 上限を越えたときどんな動作を行うか？
        /// </summary>
        public int ActionWhenMax { get; set; }

        /// <summary>
        /// 上限を越えた日はメール送信するか
        /// </summary>
        public bool MailWhenMax { get; set; }

        /// <summary>
        /// 印刷先
        /// </summary>
        public List<string> MonochromePrinterNameList { get; set; }

        /// <summary>
        /// アップデートの方法
        /// </summary>
        public int UpdateType { get; set; }

        /// <summary>
        /// 設定ボタンを非表示にするかどうか
        /// </summary>
        public bool HideSettingButton { get; set; }

        /// <summary>
        /// 初期化ボタンを非表示にするかどうか
        /// </summary>
        public bool HideInitializeSettingButton { get; set; }

        /// <summary>
        /// プロセスの更新日時（zipファイルの更新チェック時に必要）
        /// </summary>
        public DateTime LastUpdateProcDateTime { get; set; }

        /// <summary>
        /// Both flags start false in the constructor, and neither GetDefault nor Update changes
        /// them.
        /// </summary>
        public bool DemoPeriodExpired { get; set; }
        public bool LicensePeriodExpired { get; set; }

        /// <summary>
        /// PC起動時の印刷ちェック日時
        /// </summary>
        public DateTime LastPowerOnOffCheckedDateTime { get; set; }

        /// <summary>
        /// クリップボード機能自体のオフ
        /// </summary>
        public bool AllClipboardOff { get; set; }



        //
        // 共通
        //
        /// <summary>
        /// 前回起動日
        /// </summary>
        [IgnoreImporting]
        public DateTime LastDateTime { get; set; }

        /// <summary>
        /// デフォルト設定を返す静的メソッド
        /// </summary>
        public static UserSettings GetDefault(PolicyInfo policyInfo)
        {
            // A new object starts with CheckedType DEFAULT and switches to GMAIL_OAUTH only when
            // c0211 is 1; any other value, such as 0 or 2, leaves DEFAULT.
            var settings = new UserSettings();
            settings.CheckedType = EnumSettingType.DEFAULT;
            settings.UseGmailOAuth = policyInfo.c0211 == 1 ? true : false;

            if (settings.UseGmailOAuth == true)
            {
                settings.CheckedType = EnumSettingType.GMAIL_OAUTH;
            }

             // SMTPサーバリスト作成
             settings.SmtpInfoList = new List<SmtpInfo>() {
                new SmtpInfo {
                    // The four entries sit at positions 0 to 3, matching EnumSettingType YAHOO,
                    // GMAIL, HOTMAIL and DEFAULT; the first three are fixed presets with empty
                    // credentials, and Update replaces only index 3, the policy-built entry, by
                    // casting EnumSettingType.DEFAULT.
                    UserName = "",
                    MailAddress = "",
                    SmtpServerAddress = "smtp.mail.yahoo.co.jp",
                    SmtpPortAddress = "465",
                    AuthUserAddress = "",
                    AuthUserPassword = "",
                    SmtpOverSslSelectedIndex = 1,
                    StartTlsSelectedIndex = 1,
                    SmtpAuthenticationSelectedIndex = 1,
                    PopBeforeSmtp = false,
                    PopServerAddress = "",
                    PopPortAddress = ""
                },
                new SmtpInfo {
                    UserName = "",
                    MailAddress = "",
                    SmtpServerAddress = "smtp.gmail.com",
                    SmtpPortAddress = "465",
                    AuthUserAddress = "",
                    AuthUserPassword = "",
                    SmtpOverSslSelectedIndex = 1,
                    StartTlsSelectedIndex = 1,
                    SmtpAuthenticationSelectedIndex = 1,
                    PopBeforeSmtp = false,
                    PopServerAddress = "",
                    PopPortAddress = ""
                },
                new SmtpInfo {
                    UserName = "",
                    MailAddress = "",
                    SmtpServerAddress = "smtp.office365.com",
                    SmtpPortAddress = "587",
                    AuthUserAddress = "",
                    AuthUserPassword = "",
                    SmtpOverSslSelectedIndex = 0,
                    StartTlsSelectedIndex = 1,
                    SmtpAuthenticationSelectedIndex = 1,
                    PopBeforeSmtp = false,
                    PopServerAddress = "",
                    PopPortAddress = ""
                },
                new SmtpInfo {
                    UserName = policyInfo.c0202,
                    MailAddress = policyInfo.c0203,
                    SmtpServerAddress = policyInfo.c0204,
                    SmtpPortAddress = policyInfo.c0205,
                    AuthUserAddress = policyInfo.c0206,
                    AuthUserPassword = policyInfo.c0207,
                    SmtpOverSslSelectedIndex = (policyInfo.c0208 == 2 ? 1 : 0),
                    StartTlsSelectedIndex = (policyInfo.c0209 == 2 ? 1 : 0),
                    SmtpAuthenticationSelectedIndex = (policyInfo.c0210 == 2 ? 1 : 0),
                    PopBeforeSmtp = !string.IsNullOrEmpty(policyInfo.c0125) && !string.IsNullOrEmpty(policyInfo.c0126),
                    PopServerAddress = policyInfo.c0125,
                    PopPortAddress = policyInfo.c0126
                },
            };

            SetSubmitReportFlag(settings, policyInfo);

            // A policy value of exactly 1 turns each option on; any other value turns it off.
            settings.UseDailySettingByWeekly = policyInfo.s0136 == 1;
            settings.UseDailySettingByMonthly = policyInfo.s0137 == 1;

            var destAddressForDailyList = new ObservableCollection<DestAddress>();
            // A null policy array is skipped and leaves its list empty rather than null; the daily
            // list collects TO, CC and BCC entries in that order, while weekly and monthly take
            // only TO addresses, and none of these entries has Must set.
            if (policyInfo.s03.day_to != null)
            {
                Array.ForEach(policyInfo.s03.day_to, str => destAddressForDailyList.Add(new DestAddress() {
                    MailAddress = str, SendType = EnumSendType.TO
                }));
            }
            if (policyInfo.s03.day_cc != null)
            {
                Array.ForEach(policyInfo.s03.day_cc, str => destAddressForDailyList.Add(new DestAddress() {
                    MailAddress = str, SendType = EnumSendType.CC
                }));
            }
            if (policyInfo.s03.day_bcc != null)
            {
                Array.ForEach(policyInfo.s03.day_bcc, str => destAddressForDailyList.Add(new DestAddress() {
                    MailAddress = str, SendType = EnumSendType.BCC
                }));
            }
            var destAddressForWeeklyList = new ObservableCollection<DestAddress>();
            if (policyInfo.s03.week_to != null)
            {
                Array.ForEach(policyInfo.s03.week_to, str => destAddressForWeeklyList.Add(new DestAddress()
                {
                    MailAddress = str, SendType = EnumSendType.TO
                }));
            }
            var destAddressForMonthlyList = new ObservableCollection<DestAddress>();
            if (policyInfo.s03.month_to != null)
            {
                Array.ForEach(policyInfo.s03.month_to, str => destAddressForMonthlyList.Add(new DestAddress()
                {
                    MailAddress = str, SendType = EnumSendType.TO
                }));
            }
            // The list order fixes the indexes 0 daily, 1 weekly and 2 monthly that the mailType
            // argument of SetUpDestAddressList relies on in Update.
            settings.DestAddressList = new List<ObservableCollection<DestAddress>>() {
                destAddressForDailyList, destAddressForWeeklyList, destAddressForMonthlyList };

            SetTitleTemplate(settings, policyInfo);

            settings.DeleteAutomaticallyDailyReport = true;
            settings.ElapsedMonthIfDeleteAutomatically = 6;

            // 指定のデフォルトが０なのでデフォルトを取り直す
            if (policyInfo.s0121 == 0)
            {
                // On a fresh object SubmitTimeType is still 0, which no member has because
                // OVER_DAY is 1, so an s0121 of 0 always yields OVER_DAY here; a nonzero s0121 is
                // cast directly, e.g. 2 gives SPECIFIED_TIME.
                if (settings.SubmitTimeType == 0)
                {
                    settings.SubmitTimeType = EnumSubmitTimeType.OVER_DAY;
                }
            }
            else
            {
                settings.SubmitTimeType = (EnumSubmitTimeType)policyInfo.s0121;
            }

            SetSendTime(settings, policyInfo);

            settings.DoWatermarkPrint = policyInfo.s0110 == 1;
            // The watermark list always starts with one default entry here, while Update leaves
            // this list untouched.
            settings.WatermarkPrintInfoList = new ObservableCollection<WatermarkPrintInfo>() {
                WatermarkPrintInfo.Default(1, policyInfo.s0113, 0)
            };
            // ToList builds new lists, so later edits to the settings never alter the policy
            // arrays; a null array becomes an empty list.
            settings.KeywordExclusionList = (policyInfo.s0115 == null) ? new List<string>()
                                                    : policyInfo.s0115.ToList<string>();
            settings.PrinterExclusionList = (policyInfo.s0117 == null) ? new List<string>()
                                                    : policyInfo.s0117.ToList<string>();

            settings.PrevDateTime = DateTime.Now;
            settings.PrevDayMailSendTime = DateTime.Now;
            settings.MonochromePrintNum = 0;
            settings.ColorPrintNum = 0;

            SetAdminSettings(settings, policyInfo);

            settings.UpdateType = policyInfo.c0123;
            // Any c0123 outside 1 to 3 falls back to 2, UPDATE_MANUALLY: 0 or 4 becomes 2, while 3
            // stays 3.
            if (settings.UpdateType < 1 || 3 < settings.UpdateType)
            {
                settings.UpdateType = 2;
            }

            // Date drops the time of day, giving midnight of the current day.
            settings.LastPowerOnOffCheckedDateTime = DateTime.Now.Date;

            settings.MonochromePrinterNameList = (policyInfo.c0134 == null) ? new List<string>()
                                    : policyInfo.c0134.ToList<string>();

            settings.LastDateTime = DateTime.Now;       // 申請あり

            return settings;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UserSettings() : base()
        {
            // XmlSerializer calls this constructor when it builds an object, so Comment and
            // CommentDateTime, marked XmlIgnore, keep these values after loading. New DateTime(0)
            // is zero ticks, the earliest representable DateTime. SmtpInfoList, DestAddressList
            // and the other configurable lists are not created here and stay null.
            Comment = "";
            CommentDateTime = new DateTime(0);
            NoShowDialogBoxAnymore = new bool[3];       // 配列<0:日報、1:週報、2:月報>
            LastBootDateTime = new DateTime(0);

            NoShowExAntimalwareOverThreeWeeksDialogBoxAnymore = false;
            NoShowExAntimalwareOverFourWeeksDialogBoxAnymore = false;

            TimeSeriesDisplay = false;

            // Same value that GetDefault and Update fall back to when c0123 is out of range.
            UpdateType = (int)EnumUpdateType.UPDATE_MANUALLY;
            HideSettingButton = false;
            HideInitializeSettingButton = false;

            LastUpdateProcDateTime = new DateTime(0);

            DemoPeriodExpired = false;
            LicensePeriodExpired = false;

            LastPowerOnOffCheckedDateTime = DateTime.Now.Date;

            MonochromePrinterNameList = new List<string>();

        }

        /// <summary>
        /// 送信フラグにデフォルト値をセットする
        /// </summary>
        private static void SetSubmitReportFlag(UserSettings settings, PolicyInfo policyInfo)
        {
            // A new three-element array is built on each call, so any earlier array, including one
            // shared through a shallow copy, is replaced rather than edited.
            settings.SubmitReport = new bool[] {
                policyInfo.s0118 == 1,          // 日報
                policyInfo.s0119 == 1,          // 週報
                policyInfo.s0120 == 1           // 月報
            };
        }

        /// <summary>
        /// 送信件名テンプレートにデフォルト値をセットする
        /// </summary>
        private static void SetTitleTemplate(UserSettings settings, PolicyInfo policyInfo)
        {
            // Each template is a fixed prefix followed by the policy text, e.g. an s0125 of Sales
            // gives DailyReport : Sales; a null value leaves nothing after the colon.
            settings.TitleTemplate = new string[] {
                $"DailyReport : {policyInfo.s0125}",
                $"WeeklyReport : {policyInfo.s0126}",
                $"MonthlyReport : {policyInfo.s0127}"
            };
        }

        private static void SetSendTime(UserSettings settings, PolicyInfo policyInfo)
        {
            // Hour and minute are copied unchanged from s0122 and s0123 in both GetDefault and
            // Update.
            settings.SpecificHour = policyInfo.s0122;
            settings.SpecificMinute = policyInfo.s0123;
        }

        private static void SetAdminSettings(UserSettings settings, PolicyInfo policyInfo)
        {
            // The print limits stay strings and ActionWhenMax stays an int, exactly as the policy
            // gives them; only HideTaskTrayIcon, MailWhenMax and AllClipboardOff become booleans,
            // each true only for 1.
            settings.HideTaskTrayIcon = policyInfo.s0104 == 1;

            settings.MaxMonochromePrintNum = policyInfo.s0106;
            settings.MaxColorPrintNum = policyInfo.s0107;
            settings.ActionWhenMax = policyInfo.s0108;
            settings.MailWhenMax = policyInfo.s0109 == 1;

            settings.AllClipboardOff = policyInfo.s0178 == 1;
        }

        /// <summary>
        /// 拡張子.policyファイルを導入して更新がかかった場合に更新する
        /// </summary>
        public void Update(PolicyInfo policyInfo)
        {
            // Unlike GetDefault, which starts from a fresh object, this overwrites any mailer type
            // chosen earlier: GMAIL_OAUTH for a c0211 of 1 and DEFAULT otherwise. SmtpInfoList
            // needs at least four items and DestAddressList three, as GetDefault leaves them.
            this.UseGmailOAuth = policyInfo.c0211 == 1 ? true : false;

            if (this.UseGmailOAuth == true)
            {
                this.CheckedType = EnumSettingType.GMAIL_OAUTH;
            }
            else
            {
                this.CheckedType = EnumSettingType.DEFAULT;
            }

            // Only the policy entry at index 3 is rebuilt; c0208, c0209 and c0210 map 2 to index 1
            // and any other value to 0 (c0208 of 1 gives SmtpOverSslSelectedIndex 0), and
            // PopBeforeSmtp is true only when both c0125 and c0126 are non-empty.
            this.SmtpInfoList[(int)EnumSettingType.DEFAULT] = new SmtpInfo
            {
                UserName = policyInfo.c0202,
                MailAddress = policyInfo.c0203,
                SmtpServerAddress = policyInfo.c0204,
                SmtpPortAddress = policyInfo.c0205,
                AuthUserAddress = policyInfo.c0206,
                AuthUserPassword = policyInfo.c0207,
                SmtpOverSslSelectedIndex = (policyInfo.c0208 == 2 ? 1 : 0),
                StartTlsSelectedIndex = (policyInfo.c0209 == 2 ? 1 : 0),
                SmtpAuthenticationSelectedIndex = (policyInfo.c0210 == 2 ? 1 : 0),
                PopBeforeSmtp = !string.IsNullOrEmpty(policyInfo.c0125) && !string.IsNullOrEmpty(policyInfo.c0126),
                PopServerAddress = policyInfo.c0125,
                PopPortAddress = policyInfo.c0126
            };
            SetSubmitReportFlag(this, policyInfo);

            this.UseDailySettingByWeekly = policyInfo.s0136 == 1;
            this.UseDailySettingByMonthly = policyInfo.s0137 == 1;

            // Entries with Must set are dropped first, walking backwards so RemoveAt does not
            // shift items not yet checked; entries with Must false survive, and the calls below
            // then re-mark or re-add the current policy addresses.
            foreach (var destAddressList in this.DestAddressList)
            {
                for (int i = destAddressList.Count - 1; i >= 0; i--)
                {
                    if (destAddressList[i].Must)
                    {
                        destAddressList.RemoveAt(i);
                    }
                }
            }
            this.SetUpDestAddressList(policyInfo.s03.day_to, 0, EnumSendType.TO);
            this.SetUpDestAddressList(policyInfo.s03.day_cc, 0, EnumSendType.CC);
            this.SetUpDestAddressList(policyInfo.s03.day_bcc, 0, EnumSendType.BCC);
            this.SetUpDestAddressList(policyInfo.s03.week_to, 1, EnumSendType.TO);
            this.SetUpDestAddressList(policyInfo.s03.month_to, 2, EnumSendType.TO);

            // Title templates are replaced only when s0130 is 1; otherwise the existing titles are
            // kept.
            if (policyInfo.s0130 == 1)
            {
                SetTitleTemplate(this, policyInfo);
            }

            // 指定のデフォルトが０なのでデフォルトを取り直す
            if (policyInfo.s0121 == 0)
            {
                // Here SubmitTimeType holds the existing choice, so an s0121 of 0 keeps it and
                // only turns a 0 value into OVER_DAY.
                if (this.SubmitTimeType == 0)
                {
                    this.SubmitTimeType = EnumSubmitTimeType.OVER_DAY;
                }
            }
            else
            {
                this.SubmitTimeType = (EnumSubmitTimeType)policyInfo.s0121;
            }

            SetSendTime(this, policyInfo);

            // Unlike GetDefault, this leaves the watermark list, the deletion settings, the print
            // counters and the stored timestamps unchanged.
            this.DoWatermarkPrint = policyInfo.s0110 == 1;

            this.KeywordExclusionList = (policyInfo.s0115 == null) ? new List<string>()
                                                    : policyInfo.s0115.ToList<string>();
            this.PrinterExclusionList = (policyInfo.s0117 == null) ? new List<string>()
                                                    : policyInfo.s0117.ToList<string>();

            SetAdminSettings(this, policyInfo);

            this.UpdateType = policyInfo.c0123;
            if (this.UpdateType < 1 || 3 < this.UpdateType)
            {
                this.UpdateType = 2;
            }

            this.MonochromePrinterNameList = (policyInfo.c0134 == null) ? new List<string>()
                                    : policyInfo.c0134.ToList<string>();
        }

        public void Update(UserSettings settings)
        {
        }

        /// <summary>
        /// 送信先アドレスを更新する
        /// </summary>
        private void SetUpDestAddressList(string[] mailAddressList, int mailType, EnumSendType sendType)
        {
            // A null array leaves the list as it is; mailType must be 0, 1 or 2 to index
            // DestAddressList.
            if (mailAddressList != null)
            {
                // Where is lazy and FirstOrDefault re-runs it on every pass, so an address added
                // earlier in this call is found by later passes, and each search finishes before
                // Add runs, so the collection is never changed mid-enumeration.
                var query = this.DestAddressList[mailType].Where(i => i.SendType == sendType);
                foreach (var mailAddress in mailAddressList)
                {
                    // Matching ignores case and covers only entries of the same send type: Foo and
                    // foo in the TO array give one entry, while the same address under TO and CC
                    // gives two; a match is marked Must instead of being added again.
                    var item = query.FirstOrDefault(i => string.Compare(i.MailAddress, mailAddress, true) == 0);
                    if (item != null)
                    {
                        item.Must = true;
                    }
                    else
                    {
                        this.DestAddressList[mailType].Add(new DestAddress()
                        {
                            MailAddress = mailAddress,
                            SendType = sendType,
                            Must = true
                        });
                    }
                }
            }
        }
    }
}
