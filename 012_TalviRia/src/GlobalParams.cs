using System.Collections.Generic;
using System.Linq;

namespace TalviRia
{
    /// <summary>
    /// TalviRia の各部品が使う定数。パスと書式は AutoDailyDevKit.GlobalParams と同じもの。
    /// </summary>
    public static class GlobalParams
    {
        /// <summary>
        /// One shared instance: code that locks on it for user settings excludes only other code
        /// that locks on this same object.
        /// </summary>
        public static readonly object UserSettingsLockObj = new object();

        public static string InstancePath
        {
            get { return AutoDailyDevKit.GlobalParams.InstancePath; }
        }

        public static string TempPath
        {
            get { return AutoDailyDevKit.GlobalParams.TempPath; }
        }

        public static string DATE_TIME_SQLITE_FORMAT
        {
            get { return AutoDailyDevKit.GlobalParams.DATE_TIME_SQLITE_FORMAT; }
        }

        public static string YEAR_MONTH_DAY_SQLITE_FORMAT
        {
            get { return AutoDailyDevKit.GlobalParams.YEAR_MONTH_DAY_SQLITE_FORMAT; }
        }

        /// <summary>
        /// USB ログ (.dat) のファイル名の日付
        /// </summary>
        public static readonly string YEAR_MONTH_DAY_FORMAT2 = "yyyyMMdd";

        #region SQLite 対応前のログ
        public static string FileOperationLogFilePath
        {
            // Plain concatenation, so SettingFolderPath must already end with a separator.
            get { return AutoDailyDevKit.GlobalParams.SettingFolderPath + "fileOperationLog.csv"; }
        }

        public static string PowerOnOffLogFilePath
        {
            get { return AutoDailyDevKit.GlobalParams.SettingFolderPath + "powerOnOffLog.csv"; }
        }

        public static string RunningStateLogFilePath
        {
            get { return AutoDailyDevKit.GlobalParams.SettingFolderPath + "runningStateLog.csv"; }
        }

        /// <summary>
        /// yyyyMMdd.dat を置くフォルダ
        /// </summary>
        public static string UsbOperationFolderPath
        {
            // Ends with a backslash so a yyyyMMdd.dat file name can be appended directly.
            get { return AutoDailyDevKit.GlobalParams.SettingFolderPath + @"usbOperationLog\"; }
        }
        #endregion

        /// <summary>
        /// Win32 mailslot names begin with \\.\mailslot\. The sender and the receiver must use
        /// exactly this string.
        /// </summary>
        public static readonly string DO_DRAG_AND_DROP_MAILSLOT_NAME = @"\\.\mailslot\CALVETO.MainApp\DoDragAndDrop";

        #region 個人情報の検出
        /// <summary>
        /// The position in this array becomes the number in result files (index + 1). Add new names
        /// only at the end, because inserting or reordering changes existing numbers. A duplicate
        /// name makes ToDictionary throw in the type initializer.
        /// </summary>
        public static readonly string[] FamilyNames =
        {
            "佐藤", "鈴木", "高橋", "田中", "伊藤", "渡辺", "山本", "中村", "小林", "加藤",
            "吉田", "山田", "佐々木", "山口", "松本", "井上", "木村", "林", "斎藤", "清水",
        };

        /// <summary>
        /// Same rule as FamilyNames: the 47 entries become numbers 1 to 47, so keep this order.
        /// </summary>
        public static readonly string[] Prefectures =
        {
            "北海道", "青森県", "岩手県", "宮城県", "秋田県", "山形県", "福島県", "茨城県", "栃木県", "群馬県",
            "埼玉県", "千葉県", "東京都", "神奈川県", "新潟県", "富山県", "石川県", "福井県", "山梨県", "長野県",
            "岐阜県", "静岡県", "愛知県", "三重県", "滋賀県", "京都府", "大阪府", "兵庫県", "奈良県", "和歌山県",
            "鳥取県", "島根県", "岡山県", "広島県", "山口県", "徳島県", "香川県", "愛媛県", "高知県", "福岡県",
            "佐賀県", "長崎県", "熊本県", "大分県", "宮崎県", "鹿児島県", "沖縄県",
        };

        /// <summary>
        /// 住所のパターン。グループ 1 が検出した文字列。
        /// </summary>
        public static readonly string[] RegularEx =
        {
            @"([^\s、。]{1,6}[市区町村][^\s、。]{1,10}[0-9０-９]+[-－‐丁目番地]+[0-9０-９]+)",
        };

        /// <summary>
        /// 検出結果ファイルでの名字と都道府県の番号 (1 から。0 は一覧にないもの)
        /// </summary>
        public static readonly Dictionary<string, int> FamilyNameIndexDictionary = FamilyNames.Select((name, i) => new { name, i }).ToDictionary(p => p.name, p => p.i + 1);
        /// <summary>
        /// This reverse map works only because the numbers are unique. They always are, because the
        /// forward map assigns one per position.
        /// </summary>
        public static readonly Dictionary<int, string> IndexFamilyNameDictionary = FamilyNameIndexDictionary.ToDictionary(p => p.Value, p => p.Key);
        /// <summary>
        /// Static initializers run in textual order. Keep these maps below the arrays they read, or
        /// Select would get null and throw. For example, the first prefecture maps to 1 and the
        /// last to 47, which leaves 0 free for values not in the list.
        /// </summary>
        public static readonly Dictionary<string, int> PrefectureIndexDictionary = Prefectures.Select((name, i) => new { name, i }).ToDictionary(p => p.name, p => p.i + 1);
        public static readonly Dictionary<int, string> IndexPrefectureDictionary = PrefectureIndexDictionary.ToDictionary(p => p.Value, p => p.Key);
        #endregion
    }
}
