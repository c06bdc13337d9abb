/*
 * Provides typed, read-only access to the named strings in the assembly's
 * GenHTML.Properties.Resources resource set. These are date format templates, error and log
 * message templates, and the labels used for HTML values such as duplex, color and watermark.
 * Every string property calls GetString on one shared ResourceManager, which is created on first
 * use and then reused. Lookups use the static Culture value, and while it stays null each one
 * falls back to the calling thread's CurrentUICulture. Templates with {n} placeholders are meant
 * for string.Format, so the caller must pass at least as many arguments as the highest index plus
 * one.
 */
namespace GenHTML.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder が ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        /// <summary>
        /// Cached manager shared by every property; it stays null until the ResourceManager getter
        /// first runs, and that getter returns the same instance after that.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture passed to every GetString call; it is null by default, which makes the manager
        /// use the current thread's CurrentUICulture for each lookup.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// The constructor is internal and does nothing, because all members are static and no
        /// instance is needed to read a string.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Checks the cache with no lock, so two threads arriving together can each build a
                // manager; the second assignment simply replaces the first.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must equal the embedded resource name in this assembly; if it
                    // differs, the first GetString call throws MissingManifestResourceException,
                    // not this getter.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GenHTML.Properties.Resources", typeof(Resources).Assembly);
                    // The manager is built in a local first and only then stored in the shared
                    // field.
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべてのリソース検索に対し、現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                // Returns whatever was last set, or null if nothing has set it, in which case
                // lookups follow CurrentUICulture.
                return resourceCulture;
            }
            set {
                // A new value affects every later lookup by all properties at once, because each
                // passes this shared field; setting it back to null restores thread-based
                // selection.
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   {0}/{1}/{2} のように書式化された型のキャッシュされた文字列を検索します。
        /// </summary>
        public static string Date_Format01 {
            get {
                // Three placeholders: string.Format(Date_Format01, y, m, d) fills {0}, {1} and {2}
                // in order; GetString returns null if no fallback culture has the key.
                return ResourceManager.GetString("Date_Format01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0}/{1}/{2} {3}:{4}:{5} のように書式化された型のキャッシュされた文字列を検索します。
        /// </summary>
        public static string Date_Format03 {
            get {
                // Six placeholders, the first three as in Date_Format01 followed by three time
                // parts; passing only five arguments makes string.Format throw FormatException
                // because {5} has no value.
                return ResourceManager.GetString("Date_Format03", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「時」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Date_Hour {
            get {
                // Unit label returned as stored; no formatting arguments apply.
                return ResourceManager.GetString("Date_Hour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「分」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Date_Minute {
            get {
                // Looked up the same way as Date_Hour, so both follow the same culture setting.
                return ResourceManager.GetString("Date_Minute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「プログラム中エラー(文字コード変換)」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Error_Err01 {
            get {
                // This message has no placeholder and can be shown as returned.
                return ResourceManager.GetString("Error_Err01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「プログラムエラー(ログ レポート：{0})」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Error_FileGenErr01 {
            get {
                // Takes one argument for {0}; any extra arguments passed to string.Format are
                // ignored.
                return ResourceManager.GetString("Error_FileGenErr01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「プログラムエラー(ログ ファイル：{0})」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Error_FileGenErr02 {
            get {
                // Same single-placeholder shape as Error_FileGenErr01, so the caller supplies at
                // least one value for {0}.
                return ResourceManager.GetString("Error_FileGenErr02", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「プログラムエラー(情報ログファイル：{0})」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Error_FileGenErr03 {
            get {
                // One placeholder, {0}, for the detail inserted into the message.
                return ResourceManager.GetString("Error_FileGenErr03", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「プログラムエラー(情報ログファイル)」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Error_FileGenErr04 {
            get {
                // Unlike Error_FileGenErr03, this entry has no placeholder, so it needs no
                // argument.
                return ResourceManager.GetString("Error_FileGenErr04", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「プログラムエラー(ログファイル：{0})」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Error_FileGenErr05 {
            get {
                // One placeholder; string.Format with a single argument fills {0}, while calling
                // it with none throws FormatException.
                return ResourceManager.GetString("Error_FileGenErr05", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「プログラム中エラー(ログイン情報)」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Error_FileGenErr06 {
            get {
                // No placeholder; if it is passed to string.Format anyway, any arguments are
                // ignored.
                return ResourceManager.GetString("Error_FileGenErr06", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「プログラム中エラー(一時ファイル：{0})」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Error_FileGenErr07 {
            get {
                // One placeholder, filled from the first string.Format argument.
                return ResourceManager.GetString("Error_FileGenErr07", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「プログラム中エラー(ログファイル：{0})」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Error_FileGenErr08 {
            get {
                // Takes one argument for {0}, like Error_FileGenErr05, but is a separate resource
                // entry so the two texts can be worded independently.
                return ResourceManager.GetString("Error_FileGenErr08", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「プログラム中エラー({0})」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Error_FileGenErr09 {
            get {
                // Nearly all of the message is the {0} argument inside fixed text, so the caller's
                // value carries the detail.
                return ResourceManager.GetString("Error_FileGenErr09", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「プログラムエラー(ログファイル読込み：{0})」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Error_FileLoadErr01 {
            get {
                // One placeholder for {0}.
                return ResourceManager.GetString("Error_FileLoadErr01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「プログラムエラー(ログファイル： {0})」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Error_FileLoadErr02 {
            get {
                // One placeholder for {0}; the surrounding text is whatever the entry for the
                // lookup culture holds.
                return ResourceManager.GetString("Error_FileLoadErr02", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「プログラムエラー(ファイルの保存先：{0})」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Error_FileOurputErr01 {
            get {
                // The key passed to GetString must match the resource entry exactly, spelling
                // included, or the property returns null.
                return ResourceManager.GetString("Error_FileOurputErr01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「両面」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string HTML_Duplex_Both {
            get {
                // Paired with HTML_Duplex_One; the caller picks one of the two labels.
                return ResourceManager.GetString("HTML_Duplex_Both", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「片面」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string HTML_Duplex_One {
            get {
                // Returned as-is; if a culture-specific resource set lacks this key, the manager
                // falls back to the neutral resources.
                return ResourceManager.GetString("HTML_Duplex_One", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「添付ファイル有無：どちらも付且つ内容ともどちらもプレーンテキスト」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string HTML_MailPlain_Appdiv01 {
            get {
                // A fixed label with no placeholder, returned exactly as stored.
                return ResourceManager.GetString("HTML_MailPlain_Appdiv01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「その他」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string HTML_Other {
            get {
                // Generic label, looked up like the other HTML labels.
                return ResourceManager.GetString("HTML_Other", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「カラー」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string HTML_PrintColor_Color {
            get {
                // Paired with HTML_PrintColor_Mono as the two color labels.
                return ResourceManager.GetString("HTML_PrintColor_Color", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「モノクロ」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string HTML_PrintColor_Mono {
            get {
                // Uses the same lookup as the color label above, so both change together when
                // Culture is set.
                return ResourceManager.GetString("HTML_PrintColor_Mono", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「あり」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string HTML_Watermark_Exist {
            get {
                // Paired with HTML_Watermark_Nothing for the present and absent cases.
                return ResourceManager.GetString("HTML_Watermark_Exist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「なし」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string HTML_Watermark_Nothing {
            get {
                // Label for the absent case of the watermark pair.
                return ResourceManager.GetString("HTML_Watermark_Nothing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「ja-jp」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string Language {
            get {
                // Returns the stored language tag as plain text; nothing here applies it to
                // Culture, and like every value it depends on the lookup culture.
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「ログレポート生成終了」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LogMessage_GenerationEnd {
            get {
                // The start and end messages are separate entries with no placeholders.
                return ResourceManager.GetString("LogMessage_GenerationEnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「ログレポート生成開始」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LogMessage_GenerationStart {
            get {
                return ResourceManager.GetString("LogMessage_GenerationStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「ログによる利用状況収集 終了 (日付：{0}/{1}/{2})」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LogMessage_LoggingEnd_Daily {
            get {
                // Three placeholders, in the same day form as Date_Format01.
                return ResourceManager.GetString("LogMessage_LoggingEnd_Daily", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「ログによる利用状況収集 終了 (日付：{0}/{1})」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LogMessage_LoggingEnd_Monthly {
            get {
                // Only two placeholders, so the caller passes two values; a third argument would
                // be ignored.
                return ResourceManager.GetString("LogMessage_LoggingEnd_Monthly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「ログによる利用状況収集 終了 (日付：{0}/{1}/{2}～{3}/{4}/{5})」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LogMessage_LoggingEnd_Weekly {
            get {
                // Six placeholders describing a range, the first three for its start and the last
                // three for its end.
                return ResourceManager.GetString("LogMessage_LoggingEnd_Weekly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「ログによる利用状況収集 開始 (日付：{0}/{1}/{2})」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LogMessage_LoggingStart_Daily {
            get {
                // Same three-placeholder shape as LogMessage_LoggingEnd_Daily, so both can be
                // formatted with one argument list.
                return ResourceManager.GetString("LogMessage_LoggingStart_Daily", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「ログによる利用状況収集 開始 (日付：{0}/{1})」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LogMessage_LoggingStart_Monthly {
            get {
                // Two placeholders, matching LogMessage_LoggingEnd_Monthly.
                return ResourceManager.GetString("LogMessage_LoggingStart_Monthly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「ログによる利用状況収集 開始 (日付：{0}/{1}/{2}～{3}/{4}/{5})」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LogMessage_LoggingStart_Weekly {
            get {
                // Same six-value range shape as LogMessage_LoggingEnd_Weekly, so one argument list
                // serves both.
                return ResourceManager.GetString("LogMessage_LoggingStart_Weekly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「一時ファイル読込み終了 (日付：{0}/{1}/{2})」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LogMessage_TmpFileReadEnd {
            get {
                // Three placeholders; formatting with fewer than three arguments throws
                // FormatException.
                return ResourceManager.GetString("LogMessage_TmpFileReadEnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   例 :  「一時ファイル読込み開始 (日付：{0}/{1}/{2})」 に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string LogMessage_TmpFileReadStart {
            get {
                // Same three-placeholder shape as LogMessage_TmpFileReadEnd, so the start and end
                // messages take the same arguments.
                return ResourceManager.GetString("LogMessage_TmpFileReadStart", resourceCulture);
            }
        }
    }
}
