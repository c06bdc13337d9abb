/*
 * Holds the user-editable mail, report, watermark, exclusion, deletion and send-time settings as
 * plain read-write properties with no validation, and can copy itself into a fresh instance.
 * Several members are parallel by index, with position 0 daily, 1 weekly and 2 monthly;
 * UserSettings fills SubmitReport, DestAddressList and TitleTemplate with three entries in that
 * order. UserSettings derives from this class and fills these properties from policy data.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace AutoDailyDevKit
{
   
        /// <summary>
        /// UserSettings.csでは取得、設定しないパラメータを管理するクラス
        /// <attention> プロパティ追加時はCreateConfigurableUserSettings()メソッドも修正する</attention>
        /// </summary>
        public class ConfigurableUserSettings
        {
            /// <summary>
            /// 設定対象のメーラー
            /// </summary>
            public EnumSettingType CheckedType { get; set; }

            /// <summary>
            /// GmailのOAuthを利用する場合
            /// </summary>
            public bool UseGmailOAuth { get; set; }

            /// <summary>
            /// SMTPサーバーリスト
            /// </summary>
            public List<SmtpInfo> SmtpInfoList { get; set; }

            /// <summary>
            /// レポート送信フラグ 配列<0:日報、1:週報、2:月報>
            /// </summary>
            public bool[] SubmitReport { get; set; }

            /// <summary>
            /// 週報設定を日報に設定するかどうか
            /// </summary>
            public bool UseDailySettingByWeekly { get; set; }

            /// <summary>
            /// 月報設定を日報に設定するかどうか
            /// </summary>
            public bool UseDailySettingByMonthly { get; set; }

            /// <summary>
            /// 送信先アドレスリスト 配列<0:日報、1:週報、2:月報>
            /// </summary>
            public List<ObservableCollection<DestAddress>> DestAddressList { get; set; }

            /// <summary>
            /// 送信件名テンプレート 配列<0:日報、1:週報、2:月報>
            /// </summary>
            public string[] TitleTemplate { get; set; }

            /// <summary>
            /// 透かし印刷の指定
            /// </summary>
            public bool DoWatermarkPrint { get; set; }

            /// <summary>
            /// 透かし印刷指定リスト
            /// </summary>
            public ObservableCollection<WatermarkPrintInfo> WatermarkPrintInfoList { get; set; }

            /// <summary>
            /// 印刷対象外の文言リスト
            /// </summary>
            public List<string> KeywordExclusionList { get; set; }

            /// <summary>
            /// 印刷対象外のプリンタ名リスト
            /// </summary>
            public List<string> PrinterExclusionList { get; set; }

            /// <summary>
            /// 自動削除を行うかどうか
            /// </summary>
            public bool DeleteAutomaticallyDailyReport { get; set; }

            /// <summary>
            /// 印刷ログと日報データを削除する前月数
            /// </summary>
            public int ElapsedMonthIfDeleteAutomatically { get; set; }

            /// <summary>
            /// 送信する時刻のパターン
            /// </summary>
            public EnumSubmitTimeType SubmitTimeType { get; set; }

            /// <summary>
            /// 送信時刻（時）
            /// </summary>
            public int SpecificHour { get; set; }

            /// <summary>
            /// 送信時刻（分）
            /// </summary>
            public int SpecificMinute { get; set; }

            /// <summary>
            /// 過去データを時系列表示するかどうか
            /// </summary>
            public bool TimeSeriesDisplay { get; set; }

            /// <summary>
            /// ConfigurableUserSettingsオブジェクトを生成する
            /// </summary>
            public ConfigurableUserSettings CreateConfigurableUserSettings()
            {
                var configurableSettings = new ConfigurableUserSettings();

                // プロパティを探索して、値を代入する
                var properties = typeof(ConfigurableUserSettings).GetProperties(BindingFlags.Public | BindingFlags.Instance);
                // The property list is taken from ConfigurableUserSettings itself, so when this
                // runs on a UserSettings instance only the properties declared here are copied,
                // and the result is a plain ConfigurableUserSettings rather than a UserSettings.
                foreach (var item in properties)
                {
                    // The copy is shallow: lists, arrays and collections are passed by reference,
                    // so adding an address to the copy's DestAddressList also changes this
                    // object's list; only the bool, int and enum values are independent.
                    var val = item.GetValue(this, null);
                    // SetValue needs a public setter, which every property here has; a get-only
                    // property added later would make this call throw, while a new read-write
                    // property is copied without any change to this loop.
                    item.SetValue(configurableSettings, val, null);
                }

                return configurableSettings;
            }
        }
    
}
