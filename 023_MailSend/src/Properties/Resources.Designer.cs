namespace MailSend.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MailSend.Properties.Resources", typeof(Resources).Assembly);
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
        ///   DNSの名前解決に失敗しました。 との一致を検索します。
        /// </summary>
        public static string Error_Err01 {
            get {
                return ResourceManager.GetString("Error_Err01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   送信メールサーバーが{0}回応答しません との一致を検索します。
        /// </summary>
        public static string Error_Err02 {
            get {
                return ResourceManager.GetString("Error_Err02", resourceCulture);
            }
        }
        
        /// <summary>
        ///   SMTPサーバ :
        ///ポート     :
        ///ユーザー名 :
        ///制約回数   : との一致を検索します。
        /// </summary>
        public static string Error_Err02_Detail {
            get {
                return ResourceManager.GetString("Error_Err02_Detail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   送信メールサーバーが応答しません との一致を検索します。
        /// </summary>
        public static string Error_TcpErr01 {
            get {
                return ResourceManager.GetString("Error_TcpErr01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サーバからのデータが不正です！ との一致を検索します。
        /// </summary>
        public static string LogMessage_DataNg {
            get {
                return ResourceManager.GetString("LogMessage_DataNg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ehloを送信してリターンコードが正常では無かった、 との一致を検索します。
        /// </summary>
        public static string LogMessage_EhloNg {
            get {
                return ResourceManager.GetString("LogMessage_EhloNg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   送信メールサーバのコネクト処理が完了しました、 との一致を検索します。
        /// </summary>
        public static string LogMessage_EndSmtpConnect {
            get {
                return ResourceManager.GetString("LogMessage_EndSmtpConnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   SMTPを利用しているパソコンがあるようです、 との一致を検索します。
        /// </summary>
        public static string LogMessage_FlgCollision {
            get {
                return ResourceManager.GetString("LogMessage_FlgCollision", resourceCulture);
            }
        }
        
        /// <summary>
        ///   メールのdataを送信し、リターンコードが正常でなかった、 との一致を検索します。
        /// </summary>
        public static string LogMessage_MailDataNg {
            get {
                return ResourceManager.GetString("LogMessage_MailDataNg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   メールアドレスにてMAIL FROM：の設定でリターンコードが正常ではなかった、 との一致を検索します。
        /// </summary>
        public static string LogMessage_MailfromNg {
            get {
                return ResourceManager.GetString("LogMessage_MailfromNg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   メール送信前にPOP BEFORE SMTP未決応答、 との一致を検索します。
        /// </summary>
        public static string LogMessage_PbsNg {
            get {
                return ResourceManager.GetString("LogMessage_PbsNg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   POP BEFORE SMTP認証処理内でエラーが発生、 との一致を検索します。
        /// </summary>
        public static string LogMessage_PopAuthNg {
            get {
                return ResourceManager.GetString("LogMessage_PopAuthNg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   POP BEFORE SMTP接続完了しました、 との一致を検索します。
        /// </summary>
        public static string LogMessage_PopConnectOk {
            get {
                return ResourceManager.GetString("LogMessage_PopConnectOk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   メールアドレスにてRCPT TO：の設定でリターンコードが正常ではなかった、 との一致を検索します。
        /// </summary>
        public static string LogMessage_RcpttoNg {
            get {
                return ResourceManager.GetString("LogMessage_RcpttoNg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   SMTPを再操作します、 との一致を検索します。
        /// </summary>
        public static string LogMessage_RestartSmtp {
            get {
                return ResourceManager.GetString("LogMessage_RestartSmtp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   送信成功、 との一致を検索します。
        /// </summary>
        public static string LogMessage_SendOk {
            get {
                return ResourceManager.GetString("LogMessage_SendOk", resourceCulture);
            }
        }
        
        public static string LogMessage_SetContentNg {
            get {
                return ResourceManager.GetString("LogMessage_SetContentNg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   SMTP認証のデータを送信し、リターンコード==0.334でなかった、 との一致を検索します。
        /// </summary>
        public static string LogMessage_SmtpAuthDataNg {
            get {
                return ResourceManager.GetString("LogMessage_SmtpAuthDataNg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   SMTP認証 -&gt;ERROR、 との一致を検索します。
        /// </summary>
        public static string LogMessage_SmtpAuthNg {
            get {
                return ResourceManager.GetString("LogMessage_SmtpAuthNg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   SMTP接続しましたがログインメッセージが受信されなかった、 との一致を検索します。
        /// </summary>
        public static string LogMessage_SmtpConnectNg {
            get {
                return ResourceManager.GetString("LogMessage_SmtpConnectNg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   SMTP接続しました、 との一致を検索します。
        /// </summary>
        public static string LogMessage_SmtpConnectOk {
            get {
                return ResourceManager.GetString("LogMessage_SmtpConnectOk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   quitを送信してリターンコードが正常でなかった、 との一致を検索します。
        /// </summary>
        public static string LogMessage_SmtpQuit {
            get {
                return ResourceManager.GetString("LogMessage_SmtpQuit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   sslへの変更に失敗した、 との一致を検索します。
        /// </summary>
        public static string LogMessage_SslConnectNg {
            get {
                return ResourceManager.GetString("LogMessage_SslConnectNg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   POP認証接続開始、 との一致を検索します。
        /// </summary>
        public static string LogMessage_StartPopConnect {
            get {
                return ResourceManager.GetString("LogMessage_StartPopConnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   送信メールサーバに接続開始、 との一致を検索します。
        /// </summary>
        public static string LogMessage_StartSmtp {
            get {
                return ResourceManager.GetString("LogMessage_StartSmtp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   送信メールサーバのコネクト処理を開始します、 との一致を検索します。
        /// </summary>
        public static string LogMessage_StartSmtpConnect {
            get {
                return ResourceManager.GetString("LogMessage_StartSmtpConnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   sslへの変更を開始、 との一致を検索します。
        /// </summary>
        public static string LogMessage_StartSsl {
            get {
                return ResourceManager.GetString("LogMessage_StartSsl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ssl接続後のELHO宣言を開始、 との一致を検索します。
        /// </summary>
        public static string LogMessage_StartSslEhlo {
            get {
                return ResourceManager.GetString("LogMessage_StartSslEhlo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   tlsへの変更に失敗した、 との一致を検索します。
        /// </summary>
        public static string LogMessage_TlsConnectNg {
            get {
                return ResourceManager.GetString("LogMessage_TlsConnectNg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   SMTP認証を利用します、 との一致を検索します。
        /// </summary>
        public static string LogMessage_UseSmtpAuth {
            get {
                return ResourceManager.GetString("LogMessage_UseSmtpAuth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   SSL利用で通信、 との一致を検索します。
        /// </summary>
        public static string LogMessage_UseSsl {
            get {
                return ResourceManager.GetString("LogMessage_UseSsl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TLS利用で通信、 との一致を検索します。
        /// </summary>
        public static string LogMessage_UseTls {
            get {
                return ResourceManager.GetString("LogMessage_UseTls", resourceCulture);
            }
        }
        
        public static string TestMailContent {
            get {
                return ResourceManager.GetString("TestMailContent", resourceCulture);
            }
        }
        
        public static string TestMailTitle {
            get {
                return ResourceManager.GetString("TestMailTitle", resourceCulture);
            }
        }
    }
}
