namespace PseudoInstaller.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションを指定して ResGen を
    // 再実行するか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PseudoInstaller.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   このリソース クラスを使用して、すべての resource lookup に対する現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   既に存在するクライアントキー を検索します。
        /// </summary>
        internal static string MsgAlreadyExistClientKey {
            get {
                return ResourceManager.GetString("MsgAlreadyExistClientKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   クライアントキーの削除に失敗。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string MsgFailedToDeleteClientKey {
            get {
                return ResourceManager.GetString("MsgFailedToDeleteClientKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   デフォルトポリシーの読み込みに失敗。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string MsgFailedToReadFromDefaultPolicy {
            get {
                return ResourceManager.GetString("MsgFailedToReadFromDefaultPolicy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ポリシーの読み込みに失敗。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string MsgFailedToReadFromPolicy {
            get {
                return ResourceManager.GetString("MsgFailedToReadFromPolicy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サーバー情報の読み込みに失敗。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string MsgFailedToReadServerInfo {
            get {
                return ResourceManager.GetString("MsgFailedToReadServerInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   受取ポリシーポリシーの書込みに失敗。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string MsgFailedToWriteReceivedPolicy {
            get {
                return ResourceManager.GetString("MsgFailedToWriteReceivedPolicy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ポリシーの書込みに失敗。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string MsgFailedToWriteToPolicy {
            get {
                return ResourceManager.GetString("MsgFailedToWriteToPolicy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   レジストリへの書込みに失敗。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string MsgFailedToWriteToReg {
            get {
                return ResourceManager.GetString("MsgFailedToWriteToReg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   引数が不正。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string MsgInvalidCommand {
            get {
                return ResourceManager.GetString("MsgInvalidCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   引数なし。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string MsgNoArgs {
            get {
                return ResourceManager.GetString("MsgNoArgs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   デバイス管理者権限がありません。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string MsgNoAuthorityToInstall {
            get {
                return ResourceManager.GetString("MsgNoAuthorityToInstall", resourceCulture);
            }
        }
    }
}
