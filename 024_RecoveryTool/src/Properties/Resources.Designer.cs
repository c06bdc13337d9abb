namespace RecoveryTool.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションを指定して
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RecoveryTool.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   ネットワーク関連のエラーメッセージ。
        /// </summary>
        public static string LogCollectErrorNetwork {
            get {
                return ResourceManager.GetString("LogCollectErrorNetwork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ツール実行エラー時処理のメッセージ。
        /// </summary>
        public static string LogCollectErrorProcess {
            get {
                return ResourceManager.GetString("LogCollectErrorProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ログのアップロードエラーメッセージ。
        /// </summary>
        public static string LogCollectErrorUpload {
            get {
                return ResourceManager.GetString("LogCollectErrorUpload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   出力フォルダ選択表示ダイアログのタイトル。
        /// </summary>
        public static string LogCollectFolderSelectionTitle {
            get {
                return ResourceManager.GetString("LogCollectFolderSelectionTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ログ取得同意ボタンの文字列定義。
        /// </summary>
        public static string LogCollectNoteAgree {
            get {
                return ResourceManager.GetString("LogCollectNoteAgree", resourceCulture);
            }
        }
        
        /// <summary>
        ///   補足説明の文字列定義。
        /// </summary>
        public static string LogCollectNoteContents {
            get {
                return ResourceManager.GetString("LogCollectNoteContents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   補足説明グループ見出し。
        /// </summary>
        public static string LogCollectNoteGroupHeader {
            get {
                return ResourceManager.GetString("LogCollectNoteGroupHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   出力先説明の文字列定義。
        /// </summary>
        public static string LogCollectOutputFile {
            get {
                return ResourceManager.GetString("LogCollectOutputFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   起動中アプリケーションプロセスチェックのメッセージ。
        /// </summary>
        public static string LogCollectProcessExecute {
            get {
                return ResourceManager.GetString("LogCollectProcessExecute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ログ取得オプショングループ見出し。
        /// </summary>
        public static string LogCollectSelectionGroupHeader {
            get {
                return ResourceManager.GetString("LogCollectSelectionGroupHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サーバー送信処理の説明文字列。
        /// </summary>
        public static string LogCollectSelectionSendServer {
            get {
                return ResourceManager.GetString("LogCollectSelectionSendServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   指定フォルダ保存処理の説明文字列。
        /// </summary>
        public static string LogCollectSelectionSpecifiedSave {
            get {
                return ResourceManager.GetString("LogCollectSelectionSpecifiedSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ユーティリティツールのタイトル。
        /// </summary>
        public static string LogCollectTitle {
            get {
                return ResourceManager.GetString("LogCollectTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   一時ファイル移動時に失敗した旨の警告文。
        /// </summary>
        public static string LogCollectWarnFileMove {
            get {
                return ResourceManager.GetString("LogCollectWarnFileMove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   出力先フォルダが選択されていない旨の警告文。
        /// </summary>
        public static string LogCollectWarnSelectFolder {
            get {
                return ResourceManager.GetString("LogCollectWarnSelectFolder", resourceCulture);
            }
        }
    }
}
