namespace ServerSetting.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ServerSetting.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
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
        ///   An unhandled exception has occurred と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgFailedToDeserialize {
            get {
                return ResourceManager.GetString("MsgFailedToDeserialize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   インストーラーの起動に失敗しました。 と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgFailedToLaunchInstaller {
            get {
                return ResourceManager.GetString("MsgFailedToLaunchInstaller", resourceCulture);
            }
        }
        
        /// <summary>
        ///   設定の書き込みに失敗しました。 と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgFailedToWriteToReg {
            get {
                return ResourceManager.GetString("MsgFailedToWriteToReg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   インストール報告データの作成に失敗しました。と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgFailToCreateInstallReport {
            get {
                return ResourceManager.GetString("MsgFailToCreateInstallReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   An unhandled exception has occurred と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgNoResponse {
            get {
                return ResourceManager.GetString("MsgNoResponse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   接続先URLが指定されていません。と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string MsgNotExistServerUrl {
            get {
                return ResourceManager.GetString("MsgNotExistServerUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Title Message と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string UiMsgAlert {
            get {
                return ResourceManager.GetString("UiMsgAlert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   利用期間が終了しました と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string UiMsgDemoExpired {
            get {
                return ResourceManager.GetString("UiMsgDemoExpired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アカウント権限がありません。と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string UiMsgFailedToFetchClientInfo {
            get {
                return ResourceManager.GetString("UiMsgFailedToFetchClientInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アカウント情報を取得できません。と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string UiMsgFailedToFetchPolicyInfo {
            get {
                return ResourceManager.GetString("UiMsgFailedToFetchPolicyInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   HOSTとポート番号を入力してください。と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string UiMsgInputHostOrPort {
            get {
                return ResourceManager.GetString("UiMsgInputHostOrPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロキシのアカウントを入力してください。と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string UiMsgInputProxyAccountId {
            get {
                return ResourceManager.GetString("UiMsgInputProxyAccountId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロキシのホストとポート番号を入力してください。と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string UiMsgInputProxyHostOrPort {
            get {
                return ResourceManager.GetString("UiMsgInputProxyHostOrPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   接続先を確認してください。と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string UiMsgInvalidAccess {
            get {
                return ResourceManager.GetString("UiMsgInvalidAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アカウントIDを確認してください。と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string UiMsgInvalidAccountId {
            get {
                return ResourceManager.GetString("UiMsgInvalidAccountId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   認証キーを確認してください。と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string UiMsgInvalidAuthKey {
            get {
                return ResourceManager.GetString("UiMsgInvalidAuthKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   利用期間が終了しました と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string UiMsgLicenseExpired {
            get {
                return ResourceManager.GetString("UiMsgLicenseExpired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ライセンス数を超えました と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string UiMsgLicenseOver {
            get {
                return ResourceManager.GetString("UiMsgLicenseOver", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Input specified address と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string UiMsgManualDescription {
            get {
                return ResourceManager.GetString("UiMsgManualDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   SSL通信 (※推奨) と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string UiTextConnectBySsl {
            get {
                return ResourceManager.GetString("UiTextConnectBySsl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   エラーコード と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string UiTextErrorCode {
            get {
                return ResourceManager.GetString("UiTextErrorCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロキシ認証を行う と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string UiTextProxyAuthentication {
            get {
                return ResourceManager.GetString("UiTextProxyAuthentication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロキシサーバを使用する と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string UiTextProxyManual {
            get {
                return ResourceManager.GetString("UiTextProxyManual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロキシ設定 と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string UiTextProxySetting {
            get {
                return ResourceManager.GetString("UiTextProxySetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サーバ設定 と一致するローカライズされた文字列を検索します。
        /// </summary>
        public static string UiTextServerSetting {
            get {
                return ResourceManager.GetString("UiTextServerSetting", resourceCulture);
            }
        }
    }
}
