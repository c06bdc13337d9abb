/*
 * Sends one report or test e-mail, either by speaking SMTP over a TCP socket or through the Gmail
 * API after Google OAuth 2.0 sign-in. send stores its arguments in static fields and validates
 * addresses. It then either runs optional POP-before-SMTP and steps through EHLO, AUTH, MAIL FROM,
 * RCPT TO, DATA and QUIT, or hands off to ExecGmailOAuthMailSend. Each SMTP step goes through an
 * execCommand overload, which logs a masked copy and reads the full reply with ReadResponse; the
 * reply's first character decides success. All state is static and shared between steps, so sends
 * must not overlap, and the Gmail path needs a token stored earlier by GoogleAuthorize.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Security.Authentication;

using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Oauth2.v2;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using MimeKit;

namespace MailSend
{
    /// <summary>
    /// Used only through static members; nothing here creates or reads instance state.
    /// </summary>
    public class MailSend
    {
        /// <summary>
        /// Result codes returned by send and GoogleAuthorize: zero is success, and each negative
        /// value marks the kind of stage that failed, such as the TCP connection, an SMTP command
        /// or authentication.
        /// </summary>
        private const int PASS = 0;
        private const int ERR = -1;
        private const int TCP_ERR = -2;
        private const int POP_ERR = -3;
        private const int SMTP_ERR = -4;
        private const int AUTH_ERR = -5;

        private const bool ON = true;
        private const bool OFF = false;

        /// <summary>
        /// Values accepted for send's pType; they also pick the attachment file name, and only
        /// DAILY and MONTHLY are given one.
        /// </summary>
        private const int DAILY = 0;
        private const int WEEKLY = 1;
        private const int MONTHLY = 2;
        private const int TEST = 9;

        /// <summary>
        /// Transport security chosen in send: SMTPS starts TLS before the server greeting,
        /// START_TLS upgrades after the first EHLO, and NO_ENC stays on the plain socket.
        /// </summary>
        private const int NO_ENC = 0;
        private const int SMTPS = 1;
        private const int START_TLS = 2;

        /// <summary>
        /// Thirty seconds, used for socket send and receive timeouts and stream read timeouts; a
        /// read that waits longer throws, and the caller's catch turns that into an error status.
        /// </summary>
        private const int TIME_OUT_MILISEC = 30000;

        private const string CHARSET = "UTF-8";

        private static int status; // 0: PASS, -1: ERR, -2: TCP_ERR, -4: SMTP_ERR
        /// <summary>
        /// Accumulates the complete DATA payload, meaning headers, MIME parts and terminator; send
        /// empties it before each message is built.
        /// </summary>
        private static string mailData;
        /// <summary>
        /// Fixed MIME boundaries for the outer mixed part and the inner alternative part; they must
        /// not appear in body or attachment text.
        /// </summary>
        private const string mixedBoundary = "fb2b16fdbd51db02d4338ca2bcd2ebf4";
        private const string altBoundary = "06174cde47e0e3ffeb21c99c4665f0df";
        /// <summary>
        /// Both hold "--": a delimiter line is "--" plus the boundary, and the closing line appends
        /// "--" once more.
        /// </summary>
        private static string bndPre;
        private static string bndSuf;
        /// <summary>
        /// Placeholder tokens that setMailObj writes into the skeleton and that setContent later
        /// replaces with the bodies and the attachment part.
        /// </summary>
        private static string changePlain;
        private static string changeHtml;
        private static string changeFile;
        private static string plainBody;
        private static string htmlBody;
        /// <summary>
        /// Either a path ending in .zip or the attachment's text itself; null or empty means no
        /// attachment.
        /// </summary>
        private static string fileData;
        /// <summary>
        /// Host name sent with every EHLO, taken from GetEhloHostName at the start of send.
        /// </summary>
        private static string pcName;
        private static string subject;
        private static string from;
        private static List<string> to;
        private static List<string> cc;
        private static List<string> bcc;
        private static SmtpInfo mailSettings;

        private static bool testFlg;
        /// <summary>
        /// Holds NO_ENC, SMTPS or START_TLS, and also decides whether each command goes through
        /// BaseStream or SslStream.
        /// </summary>
        private static byte encPattern;
        private static byte reportType;
        /// <summary>
        /// Set from the most recent EHLO reply by CheckSupportFuncByEhloResponse.
        /// </summary>
        private static bool startTlsSupported;
        /// <summary>
        /// 0 means no mechanism was recognized, 1 PLAIN, 2 LOGIN, 4 CRAM-MD5 and 8 DIGEST-MD5;
        /// execAuth sends commands only for 1 and 2.
        /// </summary>
        private static int smtpAuthType;
        /// <summary>
        /// True when an EHLO reply had a line containing "auth"; when false, execAuth tries PLAIN
        /// anyway.
        /// </summary>
        private static bool validEhloResponse;

        /// <summary>
        /// The SMTP socket, its plain stream and a TLS wrapper over the same socket; encPattern
        /// decides which stream carries commands.
        /// </summary>
        private static TcpClient client;
        private static NetworkStream BaseStream;
        private static SslStream SslStream;
        /// <summary>
        /// Separate socket for POP-before-SMTP, closed before the SMTP connection is opened.
        /// </summary>
        private static TcpClient PbsClient;
        private static NetworkStream PbsStream;
        /// <summary>
        /// Text of the last server reply, shared by every protocol step.
        /// </summary>
        private static string resTxt;

        /// <summary>
        /// Optional callback that receives each log line with CRLF appended; set by send and by
        /// GoogleAuthorize.
        /// </summary>
        private static System.Action<string> action;

        //The declares for logging
        private static readonly log4net.ILog log;

        private static bool DebugMode = false; //Used for debugging. When enable set true.

        /// <summary>
        /// DATA_COMMAND is also matched by execCommand to arm skipLoggingFlg. DATA_PERIOD ends the
        /// message with a line holding only a dot, which the server reads as the end of data.
        /// </summary>
        private const string DATA_COMMAND = "DATA\r\n";
        private const string DATA_PERIOD = "\r\n\r\n.\r\n";
        /// <summary>
        /// Set after DATA is written so the next write, the message itself, is logged as an
        /// omission line instead of its content; that write clears it again.
        /// </summary>
        private static bool skipLoggingFlg = false;

        // Gmail OAuth 2.0
        public static string GmailOAuthClientId = "";
        /// <summary>
        /// Read by GoogleAuthorize each time it builds ClientSecrets, so the host sets both values
        /// before calling it.
        /// </summary>
        public static string GmailOAuthClientSecret = "";

        /// <summary>
        /// Permission to send mail and to read the account's e-mail address; the address is used
        /// for test mails.
        /// </summary>
        private static readonly string[] GMAIL_OAUTH_SCOPE = { GmailService.Scope.GmailSend, Oauth2Service.Scope.UserinfoEmail };
        private static readonly string GMAIL_OAUTH_USER = "user";
        /// <summary>
        /// Token store; with false as the second argument, FileDataStore resolves the folder name
        /// under the user's application-data folder.
        /// </summary>
        private static readonly FileDataStore GMAIL_OAUTH_CASH_FILE = new FileDataStore("Gardalix.Pasolog.Google.Apis.Auth", false);
        /// <summary>
        /// The file name FileDataStore gives a stored TokenResponse under the key "user";
        /// HasGmailOAuthAuthorized checks whether this file exists.
        /// </summary>
        private static readonly string GMAIL_OAUTH_CASH_FILE_PATH = Path.Combine(GMAIL_OAUTH_CASH_FILE.FolderPath, "Google.Apis.Auth.OAuth2.Responses.TokenResponse-" + GMAIL_OAUTH_USER);
        private static readonly int GMAIL_OAUTH_WAIT_MIL_SEC = 2 * 60 * 1000; // 認証系処理待機時間 (2分)

        /// <summary>
        /// Kept after the first successful authorization so later sends skip
        /// GoogleWebAuthorizationBroker.
        /// </summary>
        private static UserCredential googleOAuthCredential = null;
        /// <summary>
        /// Account address fetched once for test mails; cleared when the user reauthorizes.
        /// </summary>
        private static string googleOAuthSelfEmail = null;

        /// <summary>
        /// Only checks that the token file exists, not that the token is still valid.
        /// </summary>
        public static bool HasGmailOAuthAuthorized { get { return File.Exists(GMAIL_OAUTH_CASH_FILE_PATH); } }

        /// <summary>
        /// The LogFolderPath getter runs before log is assigned, which is why both folder getters
        /// test log for null. The environment variable is set before Configure reads the log4net
        /// configuration, so that configuration can refer to it.
        /// </summary>
        static MailSend()
        {
            System.Environment.SetEnvironmentVariable("LogFolder", LogFolderPath);
            log4net.Config.XmlConfigurator.Configure();
            log = log4net.LogManager.GetLogger("MailSendLogger");
        }

        private static string _LogFolderPath = null;
        private static string LogFolderPath
        {
            get
            {
                // The path is cached after the first call; a failed CreateDirectory is only
                // logged, and the path is still returned and cached.
                if (_LogFolderPath != null) return _LogFolderPath;

                _LogFolderPath = SettingFolderPath + @"Logs\";

                try
                {
                    Directory.CreateDirectory(_LogFolderPath);
                }
                catch (Exception ex)
                {
                    if (log != null) log.Error("Directory.CreateDirectory error", ex);
                }

                return _LogFolderPath;
            }
        }

        private static string _SettingFolderPath = null;
        private static string SettingFolderPath
        {
            get
            {
                if (_SettingFolderPath != null) return _SettingFolderPath;

                // The path ends with a backslash, so LogFolderPath can append "Logs\" directly.
                _SettingFolderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\Gardalix\PasoLog\";

                try
                {
                    Directory.CreateDirectory(_SettingFolderPath);
                }
                catch (Exception ex)
                {
                    if (log != null) log.Error("Directory.CreateDirectory error", ex);
                }

                return _SettingFolderPath;
            }
        }

        /// <summary>
        /// pType picks the report kind, both bodies must be non-empty, pFileData is a .zip path or
        /// attachment text, and pAct receives log lines. Returns PASS or the code of the failing
        /// stage; on the Gmail path, any exception returns ERR.
        /// </summary>
        public static int send(int pType, string pMailHtml, string pMailPlain, string pFileData, SmtpInfo pMailInfo, System.Action<string> pAct)
        {
            status = PASS;
            mailSettings = pMailInfo;

            // pAct.Invoke makes a new delegate for the same target; a null pAct clears any
            // callback left by an earlier call.
            if (pAct != null) action = pAct.Invoke;
            else action = null;

            // The three report kinds copy subject and recipient lists from the settings. TEST
            // sends only to the user's own address, with the resource test subject. Any other
            // pType is logged and returns ERR before anything is sent.
            switch (pType)
            {
                case DAILY:
                    reportType = DAILY;
                    testFlg = OFF;
                    subject = mailSettings.subject;
                    to = new List<string>(mailSettings.to);
                    cc = new List<string>(mailSettings.cc);
                    bcc = new List<string>(mailSettings.bcc);
                    break;
                case WEEKLY:
                    reportType = WEEKLY;
                    testFlg = OFF;
                    subject = mailSettings.subject;
                    to = new List<string>(mailSettings.to);
                    cc = new List<string>(mailSettings.cc);
                    bcc = new List<string>(mailSettings.bcc);
                    break;
                case MONTHLY:
                    reportType = MONTHLY;
                    testFlg = OFF;
                    subject = mailSettings.subject;
                    to = new List<string>(mailSettings.to);
                    cc = new List<string>(mailSettings.cc);
                    bcc = new List<string>(mailSettings.bcc);
                    break;
                case TEST:
                    reportType = TEST;
                    testFlg = ON;
                    // Holds one recipient with no Cc or Bcc, and the address is not run through
                    // checkAddressFormat below.
                    to = new List<string>() { mailSettings.userMailAddress };
                    cc = new List<string>();
                    bcc = new List<string>();
                    subject = global::MailSend.Properties.Resources.TestMailTitle;
                    break;
                default:
                    status = ERR;
                    logging(global::MailSend.Properties.Resources.Error_Err01);
                    return status;
            }

            htmlBody = pMailHtml;
            plainBody = pMailPlain;
            fileData = pFileData;
            encPattern = NO_ENC;
            mailData = "";
            // Resolved on every send, because it goes into each EHLO.
            pcName = GetEhloHostName();
            bndPre = "--";
            bndSuf = bndPre;
            changePlain = "%PLAINTEXT%";
            changeHtml = "%HTMLTEXT%";
            changeFile = "%FILEDATA%";
            logging(DateTime.Now.ToString() + "------START");
            logging("report: " + pType);
            logging(mailSettings.GetSettingsInfo());

            // A null or empty body in either form sets ERR without a log line, and the connection
            // below is then skipped.
            if (!(String.IsNullOrEmpty(htmlBody) || String.IsNullOrEmpty(plainBody)))
            {
                try
                {
                    // The Gmail path never uses from, so the sender address is checked only for
                    // SMTP.
                    if (!mailSettings.useGmailOAuth)
                    {
                        from = checkAddressFormat(mailSettings.userMailAddress);
                    }
                    if (reportType != TEST)
                    {
                        // Each list is replaced by its bare addresses; the first malformed address
                        // throws, and the catch below turns that into ERR.
                        to = checkAddressFormat(to);
                        if (cc.Count != 0) cc = checkAddressFormat(cc);
                        if (bcc.Count != 0) bcc = checkAddressFormat(bcc);
                    }
                }
                catch (Exception ex)
                {
                    status = ERR;
                    logging(global::MailSend.Properties.Resources.Error_Err01 + ex.Message);
                }
            }
            else
            {
                status = ERR;
            }

            if (status == PASS)
            {
                //Create determine whether debugging.
                DebugMode = TalviRia.GetInfoApi.CheckDebugMode();

                // 送信方式がSMTPの場合
                if (!mailSettings.useGmailOAuth)
                {
                    // エンコードパターンのセット
                    if (mailSettings.useSsl && mailSettings.useTls)
                    {
                        // When both flags are set, implicit SSL is kept, the TLS flag is turned
                        // off and the clash is logged.
                        mailSettings.useTls = false;
                        encPattern = SMTPS;
                        logging(global::MailSend.Properties.Resources.LogMessage_FlgCollision);
                    }
                    else if (mailSettings.useSsl)
                    {
                        encPattern = SMTPS;
                    }
                    else if (mailSettings.useTls)
                    {
                        encPattern = START_TLS;
                    }

                    // Any POP failure has already set status, so the SMTP connection below is
                    // skipped; the exception here only carries the log text.
                    if (mailSettings.usePbs)
                    {
                        try
                        {
                            popBeforeSmtp();
                        }
                        catch (Exception ex)
                        {
                            logging(ex.Message);
                        }
                    }

                    if (status == PASS)
                    {
                        try
                        {
                            logging(global::MailSend.Properties.Resources.LogMessage_StartSmtpConnect);
                            // Timeouts are set before Connect so later writes and reads on this
                            // socket give up after 30 seconds.
                            client = new TcpClient();
                            client.ReceiveTimeout = TIME_OUT_MILISEC;
                            client.SendTimeout = TIME_OUT_MILISEC;
                            client.Connect(mailSettings.smtpHost, mailSettings.smtpPort);
                            logging(global::MailSend.Properties.Resources.LogMessage_SmtpConnectOk);
                            BaseStream = client.GetStream();
                            BaseStream.ReadTimeout = TIME_OUT_MILISEC;
                            // An SslStream over the same socket is built here, so one exists for
                            // the close below and for SMTPS when the registry check is false;
                            // startSmtp and execStartTls may replace it.
                            SslStream = new SslStream(innerStream: client.GetStream(), leaveInnerStreamOpen: false, userCertificateValidationCallback: OnRemoteCertificateValidationCallback);
                            SslStream.ReadTimeout = TIME_OUT_MILISEC;
                        }
                        catch (Exception ex)
                        {
                            status = TCP_ERR;
                            logging(ex.Message);
                        }
                    }

                    // The order is the SMTP protocol order: greeting and EHLO, AUTH, MAIL FROM,
                    // RCPT TO, DATA, QUIT. Any step that throws skips the rest and reports
                    // SMTP_ERR, unless the step set a more specific code first (AUTH_ERR).
                    if (status == PASS)
                    {
                        try
                        {
                            startSmtp();
                            execAuth();
                            execMailFrom();
                            execRcptTo();
                            execData();
                            logging(global::MailSend.Properties.Resources.LogMessage_SendOk);
                            logging(global::MailSend.Properties.Resources.LogMessage_SmtpQuit);
                            execQuit();
                            logging(global::MailSend.Properties.Resources.LogMessage_EndSmtpConnect);
                        }
                        catch (Exception ex)
                        {
                            // Keeps a code a step already set, such as AUTH_ERR or TCP_ERR, and
                            // uses SMTP_ERR only for failures that set none.
                            if (status == PASS)
                            {
                                status = SMTP_ERR;
                            }
                            logging(ex.Message);
                        }
                    }

                    // Both closes run whatever happened above; a failure closing BaseStream is
                    // only logged, while a failure closing the TLS stream changes the result to
                    // ERR.
                    try
                    {
                        if (BaseStream != null) BaseStream.Close();
                    }
                    catch (Exception ex)
                    {
                        logging(ex.Message);
                    }

                    try
                    {
                        if (SslStream != null) SslStream.Close();
                    }
                    catch (Exception ex)
                    {
                        status = ERR;
                        logging(ex.Message);
                    }
                    logging(DateTime.Now.ToString() + "------END\r\n");
                }
                // 送信方式がGmail OAuthの場合
                else
                {
                    try
                    {
                        // Uses the recipients checked above; an exception here skips the END log
                        // line and returns ERR.
                        status = ExecGmailOAuthMailSend(pType);

                    }
                    catch (Exception ex)
                    {
                        logging("Gmail OAuth 2.0メール送信処理エラー: " + ex.Message + ", " + ex.StackTrace);
                        return ERR;
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Returns a new list of bare addresses: MailAddress.Address drops any display name and
        /// keeps only the part in angle brackets, after the input is trimmed. Only FormatException
        /// becomes the plain exception that send catches. An empty list gives an empty list.
        /// </summary>
        private static List<string> checkAddressFormat(List<string> mailAddressList)
        {
            List<string> ret = new List<string>();
            for (int i = 0; i < mailAddressList.Count; i++)
            {
                string address = "";
                try
                {
                    address = new MailAddress(mailAddressList[i].Trim()).Address;
                    ret.Add(address);
                }
                catch (FormatException ex)
                {
                    logging(global::MailSend.Properties.Resources.Error_Err02_Detail + mailAddressList[i] + " " + ex.Message);
                    throw new Exception();
                }
            }

            return ret;
        }

        /// <summary>
        /// Single-address form of the same check; used for the sender.
        /// </summary>
        private static string checkAddressFormat(string mailAddress)
        {
            string ret = "";
            try
            {
                ret = new MailAddress(mailAddress.Trim()).Address;
            }
            catch (FormatException ex)
            {
                logging(global::MailSend.Properties.Resources.Error_Err02_Detail + mailAddress + " " + ex.Message);
                throw new Exception();
            }

            return ret;
        }

        /// <summary>
        /// Logs in to the POP server with the SMTP credentials and then quits, which servers that
        /// use POP-before-SMTP need before they accept SMTP. Any failure ends as the PbsNg
        /// exception, with status set to TCP_ERR or AUTH_ERR. The POP socket is closed in the
        /// finally block.
        /// </summary>
        private static void popBeforeSmtp()
        {
            try
            {
                try
                {
                    logging(global::MailSend.Properties.Resources.LogMessage_StartPopConnect);
                    PbsClient = new System.Net.Sockets.TcpClient();
                    PbsClient.Connect(mailSettings.popHost, mailSettings.popPort);
                    logging(global::MailSend.Properties.Resources.LogMessage_PopConnectOk);
                    PbsStream = PbsClient.GetStream();
                    PbsStream.ReadTimeout = TIME_OUT_MILISEC;
                    // An empty request only reads, here the greeting. POP replies start with "+OK"
                    // or "-ERR", so the first character decides.
                    resTxt = execCommand(PbsStream);
                    if (!resTxt.StartsWith("+"))
                        throw new Exception(resTxt);
                }
                catch (Exception ex)
                {
                    status = TCP_ERR;
                    logging(global::MailSend.Properties.Resources.Error_TcpErr01 + ex.Message);
                }

                if (status == PASS)
                {
                    // The logged forms mask the user ID and password; in addition, execCommand
                    // hides any line that starts with PASS.
                    string userCommand = "USER " + mailSettings.smtpUserId + "\r\n";
                    string userCommandMasked = "USER " + CommonFunc.MaskString(mailSettings.smtpUserId) + "\r\n";
                    resTxt = execCommand(PbsStream, userCommand, userCommandMasked);
                    if (!resTxt.StartsWith("+"))
                    {
                        status = AUTH_ERR;
                        throw new Exception(global::MailSend.Properties.Resources.LogMessage_PopAuthNg + resTxt);
                    }

                    string passCommand = "PASS " + mailSettings.smtpPwd + "\r\n";
                    string passCommandMasked = "PASS " + CommonFunc.MaskString(mailSettings.smtpPwd) + "\r\n";
                    resTxt = execCommand(PbsStream, passCommand, passCommandMasked);
                    if (!resTxt.StartsWith("+"))
                    {
                        status = AUTH_ERR;
                        throw new Exception(global::MailSend.Properties.Resources.LogMessage_PopAuthNg + resTxt);
                    }

                    resTxt = execCommand(PbsStream, "QUIT\r\n", "QUIT\r\n");
                    if (!(resTxt.StartsWith("+")))
                    {
                        status = TCP_ERR;
                        throw new Exception(global::MailSend.Properties.Resources.Error_TcpErr01 + resTxt);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown by the reply checks are only logged here; the status they set
                // decides the outcome below.
                if (log != null) log.Error("popBeforeSmtp error", ex);
            }
            finally
            {
                PbsClient.Close();
            }
            if (status != PASS)
            {
                throw new Exception(global::MailSend.Properties.Resources.LogMessage_PbsNg);
            }
        }

        /// <summary>
        /// Reads the greeting, sends EHLO over the right stream and records the server's
        /// extensions. For SMTPS the TLS handshake comes first, so even the greeting is read
        /// encrypted. Otherwise the greeting and the first EHLO are plain; with START_TLS the
        /// session is then upgraded and EHLO is sent again, because capabilities announced before
        /// TLS are not to be trusted after it.
        /// </summary>
        private static void startSmtp()
        {
            string command = "EHLO " + pcName + "\r\n";
            string commandMasked = command;
            RemoteCertificateValidationCallback remoteCertificateValidationCallback = OnRemoteCertificateValidationCallback;

            if (encPattern == SMTPS)
            {
                logging(global::MailSend.Properties.Resources.LogMessage_UseSsl);
                // When the registry check is true, a fresh SslStream offers TLS 1.0 to 1.2 with
                // revocation checking. When it is false, the stream built in send authenticates
                // with the runtime's default protocols.
                if (CommonFunc.Get45or451FromRegistry())
                {
                    SslStream = new SslStream(innerStream: client.GetStream(), leaveInnerStreamOpen: false, userCertificateValidationCallback: remoteCertificateValidationCallback);
                    SslStream.ReadTimeout = TIME_OUT_MILISEC;
                    System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12; // .NET Framework4.0以降環境の場合1.2指定
                    System.Security.Authentication.SslProtocols protocol = SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12; // .NET Framework4.0以降環境の場合1.2指定
                    SslStream.AuthenticateAsClient(targetHost: mailSettings.smtpHost, clientCertificates: null, enabledSslProtocols: protocol, checkCertificateRevocation: true);
                }
                else
                {
                    SslStream.AuthenticateAsClient(mailSettings.smtpHost);
                    logging("Below NetFramework 4.5");
                }
                logging(global::MailSend.Properties.Resources.LogMessage_StartSsl);
                // The 2xx greeting is read only after the handshake, because an SMTPS server sends
                // it inside TLS.
                resTxt = execCommand(SslStream, "", "");
                if (!resTxt.StartsWith("2"))
                {
                    status = TCP_ERR;
                    throw new Exception(global::MailSend.Properties.Resources.LogMessage_SslConnectNg + resTxt);
                }
                resTxt = execCommand(SslStream, command, commandMasked);
                if (!resTxt.StartsWith("2"))
                {
                    status = SMTP_ERR;
                    throw new Exception(global::MailSend.Properties.Resources.LogMessage_EhloNg + resTxt);
                }
                logging(global::MailSend.Properties.Resources.LogMessage_StartSmtp);
                CheckSupportFuncByEhloResponse(resTxt);
            }
            else
            {
                // No request is sent: this only reads the greeting, which must be 2xx.
                resTxt = execCommand(BaseStream, "");
                if (!resTxt.StartsWith("2"))
                {
                    status = TCP_ERR;
                    throw new Exception(global::MailSend.Properties.Resources.LogMessage_SmtpConnectNg + resTxt);
                }
                resTxt = execCommand(BaseStream, command, commandMasked);
                if (!resTxt.StartsWith("2"))
                {
                    status = SMTP_ERR;
                    throw new Exception(global::MailSend.Properties.Resources.LogMessage_EhloNg + resTxt);
                }
                logging(global::MailSend.Properties.Resources.LogMessage_StartSmtp);

                CheckSupportFuncByEhloResponse(resTxt);

                if (encPattern == START_TLS)
                {
                    execStartTls();
                    logging(global::MailSend.Properties.Resources.LogMessage_StartSslEhlo);
                    resTxt = execCommand(SslStream, command, commandMasked);
                    if (!resTxt.StartsWith("2"))
                    {
                        status = SMTP_ERR;
                        throw new Exception(global::MailSend.Properties.Resources.LogMessage_EhloNg + resTxt);
                    }
                    // The reply to the EHLO sent after TLS replaces the flags recorded from the
                    // plain EHLO.
                    CheckSupportFuncByEhloResponse(resTxt);
                    logging(global::MailSend.Properties.Resources.LogMessage_RestartSmtp);
                }
            }
        }

        /// <summary>
        /// Sends STARTTLS on the plain stream and, after a 2xx reply, performs the TLS handshake
        /// over the same socket; from then on every command must use SslStream. The
        /// ServicePointManager setting applies to the whole process, while this handshake uses the
        /// protocols passed to AuthenticateAsClient.
        /// </summary>
        private static void execStartTls()
        {
            logging(global::MailSend.Properties.Resources.LogMessage_UseTls);
            resTxt = execCommand(BaseStream, "STARTTLS\r\n", "STARTTLS\r\n");
            if (!resTxt.StartsWith("2"))
            {
                status = SMTP_ERR;
                throw new Exception(global::MailSend.Properties.Resources.LogMessage_TlsConnectNg + resTxt);
            }

            // Built only after the 2xx reply, since the handshake bytes must follow the server's
            // go-ahead.
            SslStream = new SslStream(innerStream: client.GetStream(), leaveInnerStreamOpen: false, userCertificateValidationCallback: OnRemoteCertificateValidationCallback);
            SslStream.ReadTimeout = TIME_OUT_MILISEC;

            if (CommonFunc.Get45or451FromRegistry())
            {
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12; // .NET Framework4.0以降環境の場合1.2指定
                System.Security.Authentication.SslProtocols protocol = SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12;
                SslStream.AuthenticateAsClient(targetHost: mailSettings.smtpHost, clientCertificates: null, enabledSslProtocols: protocol, checkCertificateRevocation: true);
            }
            else
            {
                SslStream.AuthenticateAsClient(mailSettings.smtpHost);
                logging("Below NetFramework 4.5");
            }
        }

        /// <summary>
        /// Runs only when SMTP AUTH is enabled, and the mechanism comes from the last EHLO. A
        /// server listing only an unrecognized mechanism gives type 0 with a valid reply, so no
        /// AUTH is sent. Type 1, or no AUTH line at all, uses PLAIN; type 2 uses LOGIN; types 4 and
        /// 8 send nothing. At each step a 2xx or 3xx reply counts as success, so a 334 challenge
        /// passes.
        /// </summary>
        private static void execAuth()
        {
            if (!mailSettings.useSmtpAuth) return;

            if (validEhloResponse && smtpAuthType == 0) return; // AUTHコマンド非対応

            logging(global::MailSend.Properties.Resources.LogMessage_UseSmtpAuth);

            if (smtpAuthType == 1 || !validEhloResponse)
            {
                // PLAIN response: authorization ID, NUL, authentication ID, NUL, password, encoded
                // in UTF-8 and then Base64; the user ID fills both ID fields.
                string authCommand = encBase64_1((mailSettings.smtpUserId + "\0" + mailSettings.smtpUserId + "\0" + mailSettings.smtpPwd), CHARSET);
                string authCommandMasked = "*********************";
                if (encPattern == NO_ENC)
                {
                    resTxt = execCommand(BaseStream, "AUTH PLAIN\r\n", "AUTH PLAIN\r\n");
                }
                else
                {
                    resTxt = execCommand(SslStream, "AUTH PLAIN\r\n", "AUTH PLAIN\r\n");
                }

                // If the bare AUTH PLAIN is answered with 2xx or 3xx, the credentials follow on
                // their own line. Otherwise the command is sent again with the credentials on the
                // same line.
                if (resTxt.StartsWith("2") || resTxt.StartsWith("3"))
                {
                    if (encPattern == NO_ENC)
                    {
                        resTxt = execCommand(BaseStream, authCommand + "\r\n", authCommandMasked + "\r\n");
                    }
                    else
                    {
                        resTxt = execCommand(SslStream, authCommand + "\r\n", authCommandMasked + "\r\n");
                    }

                    if (!resTxt.StartsWith("2") && !resTxt.StartsWith("3"))
                    {
                        status = AUTH_ERR;
                        throw new Exception(global::MailSend.Properties.Resources.LogMessage_SmtpAuthDataNg + resTxt);
                    }
                }
                else
                {
                    if (encPattern == NO_ENC)
                    {
                        resTxt = execCommand(BaseStream, "AUTH PLAIN " + authCommand + "\r\n", "AUTH PLAIN " + authCommandMasked + "\r\n");
                    }
                    else
                    {
                        resTxt = execCommand(SslStream, "AUTH PLAIN " + authCommand + "\r\n", "AUTH PLAIN " + authCommandMasked + "\r\n");
                    }

                    if (!resTxt.StartsWith("2") && !resTxt.StartsWith("3"))
                    {
                        // A failure of this one-line form reports SMTP_ERR, while a rejected
                        // credential line in the branch above reports AUTH_ERR.
                        status = SMTP_ERR;
                        throw new Exception(global::MailSend.Properties.Resources.LogMessage_SmtpAuthNg + resTxt);
                    }
                }
            }
            else if (smtpAuthType == 2)
            {
                // LOGIN exchange: the user ID and then the password are each sent Base64-encoded
                // on their own line after a 2xx or 3xx reply.
                if (encPattern == NO_ENC)
                {
                    resTxt = execCommand(BaseStream, "AUTH LOGIN\r\n", "AUTH LOGIN\r\n");
                }
                else
                {
                    resTxt = execCommand(SslStream, "AUTH LOGIN\r\n", "AUTH LOGIN\r\n");
                }

                if (resTxt.StartsWith("2") || resTxt.StartsWith("3"))
                {
                    string encUserData = "";
                    encUserData = encBase64_1(mailSettings.smtpUserId, CHARSET);
                    if (encPattern == NO_ENC)
                    {
                        resTxt = execCommand(BaseStream, encUserData + "\r\n", encUserData + "\r\n");
                    }
                    else
                    {
                        resTxt = execCommand(SslStream, encUserData + "\r\n", encUserData + "\r\n");
                    }

                    if (!resTxt.StartsWith("2") && !resTxt.StartsWith("3"))
                    {
                        status = AUTH_ERR;
                        throw new Exception(global::MailSend.Properties.Resources.LogMessage_SmtpAuthDataNg + resTxt);
                    }

                    encUserData = encBase64_1(mailSettings.smtpPwd, CHARSET);
                    if (encPattern == NO_ENC)
                    {
                        // The password line is logged as asterisks instead of its Base64 form.
                        resTxt = execCommand(BaseStream, encUserData + "\r\n", "*********************\r\n");
                    }
                    else
                    {
                        resTxt = execCommand(SslStream, encUserData + "\r\n", "*********************\r\n");
                    }

                    if (!resTxt.StartsWith("2") && !resTxt.StartsWith("3"))
                    {
                        status = AUTH_ERR;
                        throw new Exception(global::MailSend.Properties.Resources.LogMessage_SmtpAuthDataNg + resTxt);
                    }
                }
            }
        }

        /// <summary>
        /// The envelope sender is from, the address validated in send; any reply other than 2xx
        /// gives SMTP_ERR.
        /// </summary>
        private static void execMailFrom()
        {
            string command = "MAIL FROM:<" + from + ">\r\n";
            string commandMasked = "MAIL FROM:<" + CommonFunc.MaskString(from) + ">\r\n";

            if (encPattern == NO_ENC)
            {
                resTxt = execCommand(BaseStream, command, commandMasked);
            }
            else
            {

                resTxt = execCommand(SslStream, command, commandMasked);
            }

            if (!resTxt.StartsWith("2"))
            {
                status = SMTP_ERR;
                throw new Exception(global::MailSend.Properties.Resources.LogMessage_MailfromNg + resTxt);
            }
        }

        /// <summary>
        /// Sends one RCPT TO for each address in to, then cc, then bcc; the first reply other than
        /// 2xx stops with SMTP_ERR. Bcc addresses get only an envelope recipient, because
        /// setMailObj writes no Bcc header, and that is what keeps them hidden from the other
        /// recipients.
        /// </summary>
        private static void execRcptTo()
        {
            if (to != null)
            {
                for (int i = 0; i < to.Count; i++)
                {
                    string rcptToCommand = "RCPT TO:<" + to[i] + ">\r\n";
                    string rcptToCommandMasked = "RCPT TO:<" + CommonFunc.MaskString(to[i]) + ">\r\n";

                    if (encPattern == NO_ENC)
                    {
                        resTxt = execCommand(BaseStream, rcptToCommand, rcptToCommandMasked);
                    }
                    else
                    {
                        resTxt = execCommand(SslStream, rcptToCommand, rcptToCommandMasked);
                    }

                    if (!resTxt.StartsWith("2"))
                    {
                        status = SMTP_ERR;
                        throw new Exception(global::MailSend.Properties.Resources.LogMessage_RcpttoNg + resTxt);
                    }
                }
            }
            if (cc != null)
            {
                for (int i = 0; i < cc.Count; i++)
                {
                    string rcptToCommand = "RCPT TO:<" + cc[i] + ">\r\n";
                    string rcptToCommandMasked = "RCPT TO:<" + CommonFunc.MaskString(cc[i]) + ">\r\n";

                    if (encPattern == NO_ENC)
                    {
                        resTxt = execCommand(BaseStream, rcptToCommand, rcptToCommandMasked);
                    }
                    else
                    {
                        resTxt = execCommand(SslStream, rcptToCommand, rcptToCommandMasked);
                    }

                    if (!resTxt.StartsWith("2"))
                    {
                        status = SMTP_ERR;
                        throw new Exception(global::MailSend.Properties.Resources.LogMessage_RcpttoNg + resTxt);
                    }
                }
            }
            if (bcc != null)
            {
                for (int i = 0; i < bcc.Count; i++)
                {
                    string rcptToCommand = "RCPT TO:<" + bcc[i] + ">\r\n";
                    string rcptToCommandMasked = "RCPT TO:<" + CommonFunc.MaskString(bcc[i]) + ">\r\n";

                    if (encPattern == NO_ENC)
                    {
                        resTxt = execCommand(BaseStream, rcptToCommand, rcptToCommandMasked);
                    }
                    else
                    {
                        resTxt = execCommand(SslStream, rcptToCommand, rcptToCommandMasked);
                    }

                    if (!resTxt.StartsWith("2"))
                    {
                        status = SMTP_ERR;
                        throw new Exception(global::MailSend.Properties.Resources.LogMessage_RcpttoNg + resTxt);
                    }
                }
            }
        }

        /// <summary>
        /// DATA must get a 2xx or 3xx reply, where 354 asks for the message. Only then is mailData
        /// built, by setTestMailObj for tests or by setMailObj then setContent for reports, and
        /// sent in one write. Both paths end it with DATA_PERIOD.
        /// </summary>
        private static void execData()
        {
            if (encPattern == NO_ENC)
            {
                resTxt = execCommand(BaseStream, DATA_COMMAND, DATA_COMMAND);
            }
            else
            {
                resTxt = execCommand(SslStream, DATA_COMMAND, DATA_COMMAND);

            }

            if (!(resTxt.StartsWith("2")) && !(resTxt.StartsWith("3")))
            {
                status = SMTP_ERR;
                throw new Exception(global::MailSend.Properties.Resources.LogMessage_DataNg + resTxt);
            }

            // Mail Data Setting
            if (testFlg)
            {
                setTestMailObj();
            }
            else
            {
                setMailObj();
                setContent();
            }

            if (encPattern == NO_ENC)
            {
                resTxt = execCommand(BaseStream, mailData, mailData);
            }
            else
            {
                resTxt = execCommand(SslStream, mailData, mailData);
            }

            // This reply is the server's verdict on the whole message.
            if (!(resTxt.StartsWith("2")) && !(resTxt.StartsWith("3")))
            {
                status = SMTP_ERR;
                throw new Exception(global::MailSend.Properties.Resources.LogMessage_MailDataNg + resTxt);
            }
        }

        /// <summary>
        /// The QUIT reply is read and logged but not checked; the message was already accepted at
        /// DATA.
        /// </summary>
        private static void execQuit()
        {
            //QUIT
            if (encPattern == NO_ENC)
            {
                resTxt = execCommand(BaseStream, "QUIT\r\n", "QUIT\r\n");
            }
            else
            {
                resTxt = execCommand(SslStream, "QUIT\r\n", "QUIT\r\n");
            }
        }

        /// <summary>
        /// Builds the headers and a MIME skeleton: multipart/mixed holding a multipart/alternative
        /// with the plain part and then the HTML part, followed by the attachment slot. The body
        /// and attachment spots hold placeholders that setContent fills, so setContent must run
        /// after this. The display name and subject become UTF-8 encoded words through encBase64_2.
        /// </summary>
        private static void setMailObj()
        {

            //FROM
            mailData += "From: " + encBase64_2(mailSettings.userName, CHARSET) + "<" + from + ">" + "\r\n";

            // An empty To list writes no To header, and no Bcc header is written at all.
            string toStr = getListItemStr(to);
            if (toStr != "")
                mailData += "To: " + toStr + "\r\n";

            if (cc.Count != 0)
                mailData += "Cc: " + getListItemStr(cc) + "\r\n";

            //SUBJECT
            mailData += "Subject: " + encBase64_2(subject, CHARSET) + "\r\n";

            //為明記
            mailData += "MIME-Version: 1.0\r\n";

            //mixed
            mailData += "Content-Type: multipart/mixed;boundary=\"" + mixedBoundary + "\"\r\n";
            // The blank line ends the message headers; each part below also needs a blank line
            // before its content.
            mailData += "\r\n";
            //bnd
            mailData += bndPre + mixedBoundary + "\r\n";

            //alt
            mailData += "Content-Type: multipart/alternative;boundary=\"" + altBoundary + "\"\r\n";
            mailData += "\r\n";
            //bnd2
            mailData += bndPre + altBoundary + "\r\n";

            //text/plain
            mailData += "Content-Type: text/plain; charset=\"UTF-8\"\r\n";
            mailData += "Content-Transfer-Encoding: 7bit\r\n";
            mailData += "\r\n";
            mailData += changePlain;

            //bnd2
            mailData += bndPre + altBoundary + "\r\n";

            //text/html
            mailData += "Content-Type: text/html; charset=\"UTF-8\"\r\n";
            mailData += "Content-Transfer-Encoding: 7bit\r\n";
            mailData += "\r\n";
            mailData += changeHtml;

            //boundary2 (END)
            mailData += bndPre + altBoundary + bndSuf + "\r\n";

            //attachment
            mailData += changeFile;

            //boundary (END)
            mailData += bndPre + mixedBoundary + bndSuf + "\r\n";

        }

        /// <summary>
        /// Turns every line ending into CRLF, with the two-step replace keeping existing CRLFs from
        /// doubling. It then dot-stuffs every line that starts with ".", as the server removes that
        /// first dot. On any error the status becomes ERR, but the message is still terminated and
        /// sent.
        /// </summary>
        private static void setContent()
        {
            try
            {
                //CRだけにエンコード-->改行統一のためにCRLFにエンコード
                plainBody = plainBody.Replace("\r\n", "\n");
                plainBody = plainBody.Replace("\n", "\r\n");
                htmlBody = htmlBody.Replace("\r\n", "\n");
                htmlBody = htmlBody.Replace("\n", "\r\n");

                //行頭の . を .. に置換してデータ終端と誤認されるのを防ぐ (サーバーは行頭の . を1つ取り除く)
                plainBody = Regex.Replace(plainBody, @"^\.", "..", RegexOptions.Multiline);
                htmlBody = Regex.Replace(htmlBody, @"^\.", "..", RegexOptions.Multiline);

                // Placeholders are replaced only after line endings and leading dots are fixed, so
                // the header lines are left untouched. The extra CRLF pair keeps the next boundary
                // on its own line.
                mailData = mailData.Replace(changePlain, plainBody + "\r\n\r\n");
                mailData = mailData.Replace(changeHtml, htmlBody + "\r\n\r\n");

                if (!String.IsNullOrEmpty(fileData))
                {
                    // A value ending in .zip is a file path to read; anything else is treated as
                    // the attachment's text.
                    bool isZip = fileData.EndsWith(".zip", StringComparison.OrdinalIgnoreCase);

                    //添付時
                    string attachFileName = "";
                    // Only DAILY and MONTHLY get a file name; other report types attach the part
                    // with an empty name.
                    switch (reportType)
                    {
                        case DAILY:
                            attachFileName = isZip ? "USB_OperationLog.zip" : "USB_OperationLog.csv";
                            break;
                        case MONTHLY:
                            attachFileName = isZip ? "AssetInformation.zip" : "AssetInformation.csv";
                            break;
                        default:
                            break;
                    }

                    if (isZip)
                    {
                        byte[] cmpBytes = new byte[0];
                        try
                        {
                            // A read failure is logged and leaves the array empty, so the mail
                            // goes out without an attachment.
                            cmpBytes = File.ReadAllBytes(fileData);
                        }
                        catch (Exception ex)
                        {
                            log.Error("setContent error", ex);
                        }

                        if (cmpBytes.Length != 0)
                        {
                            // Starts with CRLF so the delimiter sits on its own line, then
                            // declares a binary part whose Base64 text is wrapped at 76 characters
                            // per line.
                            string attachedData = "\r\n" + bndPre + mixedBoundary + "\r\n";
                            attachedData += "Content-Type: application/octet-stream\r\n";
                            attachedData += "Content-Transfer-Encoding: base64\r\n";
                            attachedData += "Content-Disposition: attachment; filename=\"" + attachFileName + "\"\r\n";
                            attachedData += "\r\n";
                            attachedData += Convert.ToBase64String(cmpBytes, Base64FormattingOptions.InsertLineBreaks) + "\r\n";
                            mailData = mailData.Replace(changeFile, attachedData);
                        }
                        else
                        {
                            //圧縮ファイルが0KBの場合(添付なしと同等の設定)
                            mailData = mailData.Replace(changeFile, "");
                        }
                    }
                    else
                    {
                        // Text attachments go through encAttachedFile, which encodes them with
                        // code page 932.
                        string attachedData = "\r\n" + bndPre + mixedBoundary + "\r\n";
                        attachedData += "Content-Type: application/x-msdownload; name=\"" + attachFileName + "\"\r\n";
                        attachedData += "Content-Transfer-Encoding: base64\r\n";
                        attachedData += "Content-Disposition: attachment; filename=\"" + attachFileName + "\"\r\n";
                        attachedData += "\r\n";
                        attachedData += encAttachedFile(fileData) + "\r\n";
                        mailData = mailData.Replace(changeFile, attachedData);
                    }
                }
                else
                {
                    //添付なしの場合
                    mailData = mailData.Replace(changeFile, "");
                }
            }
            catch (Exception ex)
            {
                status = ERR;
                logging(global::MailSend.Properties.Resources.LogMessage_SetContentNg + ex.Message);
            }
            mailData += DATA_PERIOD;
        }

        /// <summary>
        /// Builds a one-part plain-text test mail with no placeholders, so setContent is not
        /// called. The To header shows from, the validated form of the same address that RCPT TO
        /// receives. The resource text goes out with no line-ending or dot handling, and
        /// DATA_PERIOD ends it.
        /// </summary>
        private static void setTestMailObj()
        {
            //FROM
            mailData += "From: " + encBase64_2(mailSettings.userName, CHARSET) + "<" + from + ">" + "\r\n";

            //TO
            mailData += "To: " + "<" + from + ">" + "\r\n";

            //SUBJECT
            mailData += "Subject: " + encBase64_2(subject, CHARSET) + "\r\n";

            //MIME-Version
            mailData += "MIME-Version: 1.0\r\n";

            //text/plain
            mailData += "Content-Type: text/plain; charSet=\"UTF-8\"\r\n";
            mailData += "Content-Transfer-Encoding: 7bit\r\n";
            mailData += "\r\n";
            mailData += global::MailSend.Properties.Resources.TestMailContent + DATA_PERIOD;
        }

        /// <summary>
        /// True once any line is a final SMTP reply line (three digits then a space), or is a bare
        /// "334" with no text after it, as some servers send during AUTH, or is a POP reply line
        /// ("+OK" or "-ERR").
        /// </summary>
        private static bool LastLineExist(string str)
        {
            bool ret = false;
            using (StringReader sr = new StringReader(str))
            {
                while (sr.Peek() > -1)
                {
                    string strLine = sr.ReadLine();
                    // A continuation line such as "250-SIZE" has a hyphen after the code and does
                    // not match, so reading goes on until a final line such as "250 OK" arrives.
                    if (Regex.IsMatch(strLine, @"^([0-9]{3} |\+OK|-ERR).*$", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    {
                        ret = true;
                        break;
                    }
                    Match m = Regex.Match(strLine, @"^[0-9]{3}$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    if (m.Success && String.Compare(m.Groups[0].Value, "334", true) == 0)  //authtype 3
                    {
                        ret = true;
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Reads into a 64 KiB buffer until LastLineExist sees a final reply line, so multi-line
        /// replies arrive whole. After each read the whole buffer is decoded again, so a UTF-8
        /// character split between reads decodes correctly once all its bytes are in. A full buffer
        /// or a zero-byte read throws, and a read timeout throws from Read itself.
        /// </summary>
        private static string ReadResponse(Stream stm)
        {
            byte[] resBytes = new byte[65536]; //受信バッファ
            int resSize = 0; //受信したバイト数を格納
            string resBuff = "";

            do
            {
                if ((resBytes.Length - resSize) <= 0)
                {
                    //受信したバイト数がバッファのサイズを超えたら例外
                    throw new Exception("Read Error 1."); // 受信バッファ不足 (60K超の要求文はエラーになる)
                }
                int ret = stm.Read(buffer: resBytes, offset: resSize, count: resBytes.Length - resSize);
                resSize += ret;
                // Read returns zero when the peer has closed the connection.
                if (ret <= 0)
                {
                    throw new Exception("Read Error 2.");
                    //リモートホストが接続のクローズを行った場合、
                    //予想外に接続が切れた場合
                }

                //受信したデータを文字列に変換
                resBuff = Encoding.GetEncoding(CHARSET).GetString(resBytes, 0, resSize);
            } while (!LastLineExist(resBuff));

            logging(resBuff);
            return resBuff;
        }

        //NetworkStreamへの例外処理を含んだ処理(両プロトコル用)
        private static string execCommand(NetworkStream stm, string req = "", string requestMasked = "")
        {
            // An empty request sends nothing and only reads a reply, as for server greetings.
            // requestMasked is what gets logged, except that any request starting with PASS is
            // logged as asterisks.
            if (req != "")
            {
                byte[] sendBytes = Encoding.GetEncoding(CHARSET).GetBytes(req);
                stm.Write(buffer: sendBytes, offset: 0, size: sendBytes.Length);
                stm.Flush();
                if (!skipLoggingFlg)
                {
                    if (req.StartsWith("PASS "))
                    {
                        logging("PASS *********************");
                    }
                    else
                    {
                        logging(requestMasked);
                    }
                }
                else
                {
                    logging("...Data omitted...");
                    skipLoggingFlg = false;
                }

                // Arms skipLoggingFlg after DATA so the next write, the message, logs only an
                // omission line.
                if (req.StartsWith(DATA_COMMAND))
                {
                    skipLoggingFlg = true;
                }
            }
            System.Threading.Thread.Sleep(0); // to avoid 10035 error (NetworkStream write)
            return ReadResponse(stm);
        }

        /// <summary>
        /// Same as the NetworkStream overload but over the TLS stream, and without the zero-length
        /// sleep.
        /// </summary>
        private static string execCommand(SslStream stm, string req = "", string requestMasked = "")
        {
            Encoding enc = Encoding.GetEncoding(CHARSET);
            if (req != "")
            {
                byte[] sendBytes = enc.GetBytes(req);
                stm.Write(buffer: sendBytes, offset: 0, count: sendBytes.Length);
                stm.Flush();
                if (!skipLoggingFlg)
                {
                    if (req.StartsWith("PASS "))
                    {
                        logging("PASS *********************");
                    }
                    else
                    {
                        logging(requestMasked);
                    }
                }
                else
                {
                    logging("...Data omitted...");
                    skipLoggingFlg = false;
                }
                if (req.StartsWith(DATA_COMMAND))
                {
                    skipLoggingFlg = true;
                }
            }
            return ReadResponse(stm);
        }

        /// <summary>
        /// Plain Base64 of the text in the given charset, used for AUTH credentials; an empty
        /// string gives an empty string.
        /// </summary>
        private static string encBase64_1(string str, string cst)
        {
            if (str == "")
            {
                return "";
            }
            else
            {
                return Convert.ToBase64String(Encoding.GetEncoding(cst).GetBytes(str));
            }
        }

        /// <summary>
        /// Header encoded word: "Hi" with UTF-8 becomes "=?UTF-8?B?SGk=?=". Empty input gives an
        /// empty string, which leaves only the bracketed address in From.
        /// </summary>
        private static string encBase64_2(string str, string cst)
        {
            if (str == "")
            {
                return "";
            }
            else
            {
                Encoding enc = Encoding.GetEncoding(cst);
                return ("=?" + cst + "?B?" + Convert.ToBase64String(enc.GetBytes(str)) + "?=");
            }
        }

        /// <summary>
        /// Base64 of the attachment text as code page 932 bytes, with a line break after every 76
        /// characters.
        /// </summary>
        private static string encAttachedFile(string str)
        {
            if (str == "")
            {
                return "";
            }
            else
            {
                byte[] attachedByter = Encoding.GetEncoding(932).GetBytes(str);
                return Convert.ToBase64String(attachedByter, Base64FormattingOptions.InsertLineBreaks);
            }
        }

        /// <summary>
        /// Joins addresses for a header: ["a", "b"] gives "&lt;a&gt;, &lt;b&gt;", and an empty list
        /// gives "".
        /// </summary>
        private static string getListItemStr(List<string> list)
        {
            string ret = "";
            for (int i = 0; i < list.Count; i++)
            {
                ret += "<" + list[i] + ">";
                if (i < (list.Count - 1))
                {
                    ret += ", ";
                }
            }
            return ret;
        }

        public static void logging(string str)
        {
            // Each line goes to the callback with CRLF appended and to log4net at Debug level;
            // either target may be absent.
            if (action != null) action(str + "\r\n");

            if (log != null) log.Debug(str);
        }

        /// <summary>
        /// サーバー証明書の検証のコールバックメソッド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="sslPolicyErrors"></param>
        /// <returns>検証エラーがなければ true</returns>
        static bool OnRemoteCertificateValidationCallback(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Any name, chain or availability error rejects the server, so AuthenticateAsClient
            // throws and the send fails with an error status.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Resets the three capability flags, then scans every reply line in lower case. On an AUTH
        /// line the first match in the order plain, login, cram-md5, digest-md5 wins, so "250-AUTH
        /// LOGIN PLAIN" gives 1, and a later AUTH line overwrites an earlier one. A line naming
        /// STARTTLS is not checked for AUTH.
        /// </summary>
        static void CheckSupportFuncByEhloResponse(string response)
        {
            try
            {
                startTlsSupported = false;
                smtpAuthType = 0; //Not Supported AUTH
                validEhloResponse = false;

                using (StringReader sr = new StringReader(response))
                {
                    string strLine = "";

                    while ((strLine = sr.ReadLine()) != null)
                    {
                        strLine = strLine.ToLower();
                        //== STARTTLS or START TLS Determination === 
                        if (strLine.Contains("starttls") || strLine.Contains("start tls"))
                        {
                            startTlsSupported = true;
                        }
                        //== AUTH Determination  === 
                        else if (strLine.Contains("auth"))
                        {
                            //======= PLAIN =======
                            if (strLine.Contains("plain"))
                            {
                                smtpAuthType = 1;
                            }
                            //======= LOGIN =======
                            else if (strLine.Contains("login"))
                            {
                                smtpAuthType = 2;
                            }
                            //======= CRAM-MD5 =======
                            else if (strLine.Contains("cram-md5"))
                            {
                                smtpAuthType = 4;
                            }
                            //======= DIGEST-MD5 =======
                            else if (strLine.Contains("digest-md5"))
                            {
                                smtpAuthType = 8; //Not Supported
                            }

                            validEhloResponse = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (log != null) log.Error("CheckSupportFuncByEhloResponse error", ex);
            }
        }

        /// <summary>
        /// Returns the machine name for EHLO when every character is an ASCII letter, digit or
        /// hyphen, so "PC-01" is used but "my_pc" is not. Otherwise it takes the first IP address
        /// from an external helper. If that is blank, or anything throws, it returns a fixed
        /// fallback name.
        /// </summary>
        private static string GetEhloHostName()
        {
            // Host Name取得(取得できない場合があり得るため、最終的にIP addressを返却する手配)
            string returnStr = "";

            // 最終返却Dry hole
            string holeHostName = "PlClientHost";

            try
            {
                string regAlphabet = @"^[a-zA-Z]+$";
                string regDecimal = @"^[0-9]+$";
                string regHyphen = @"^[-]+$";
                bool isValid = true; // Host Nameの適正判断const
                string getHostName = Dns.GetHostName();

                if (!(string.IsNullOrWhiteSpace(getHostName)))
                {
                    foreach (char c in getHostName)
                    {
                        //アルファベット or 数値以外 or Hyphen以外；不適合
                        if (!(Regex.Match(c.ToString(), regAlphabet).Success) &&
                            !(Regex.Match(c.ToString(), regDecimal).Success) &&
                            !(Regex.Match(c.ToString(), regHyphen).Success))
                        {
                            isValid = false;
                            logging("Invalid Host Name: " + getHostName);
                            break; // 1つでも不適合部分があれば、Host Nameは不適合と判定し、このroopを終了させ次へ進む
                        }
                    }
                }
                else
                {
                    isValid = false;   // ホスト名は空白だった場合、不適合と判定し、それ以外の方法でIPアドレスを取得する(空白でhandel困る系回避狙い)                    
                }

                // 取得したHost Name判定;OKならそのままHost Name, 不適合ならIP addressを渡す
                returnStr = isValid == true ? getHostName : TalviRia.GetInfoApi.GetFirstIPAddress();

                // Host NameもIP addressも取得できなかった場合
                returnStr = string.IsNullOrWhiteSpace(returnStr) ? holeHostName : returnStr;
            }
            catch (Exception)
            {
                returnStr = holeHostName;
            }

            return returnStr;
        }

        /// <summary>
        /// Gmail OAuthを使用したメール送信処理
        /// </summary>
        /// <param name="pType">送信対象メールID</param>
        /// <returns>処理結果</returns>
        private static int ExecGmailOAuthMailSend(int pType)
        {
            int result = MailSend.PASS;

            // Without a token file the interactive sign-in is not started here; GoogleAuthorize
            // has to be run first.
            if (!HasGmailOAuthAuthorized)
            {
                logging("Google認証していないためメール送信できません。\r\n最初にGoogle認証を行った上でメール送信してください。");
                return ERR;
            }

            // 認証情報取得
            result = GoogleAuthorize(action, false);
            // On the first send this loads the stored credential; later sends reuse
            // googleOAuthCredential without calling the broker.
            if (result != PASS) return result;

            logging("Gmail APIメール送信開始");

            // The credential acts as the HTTP initializer, so each API request carries its access
            // token.
            GmailService gmailService = new GmailService(new BaseClientService.Initializer()
            {
                ApplicationName = "Eye247 Work Smart",
                HttpClientInitializer = googleOAuthCredential
            });

            var mimeMessage = new MimeMessage();
            // Reports use the addresses validated in send. Test mails go to the signed-in account,
            // whose address is looked up once through the userinfo endpoint and then cached.
            if (reportType != TEST)
            {
                foreach (string a in to)
                {
                    mimeMessage.To.Add(new MailboxAddress("", a));
                }
                foreach (string a in cc)
                {
                    mimeMessage.Cc.Add(new MailboxAddress("", a));
                }
                foreach (string a in bcc)
                {
                    mimeMessage.Bcc.Add(new MailboxAddress("", a));
                }
            }
            else
            {
                // 自己メールアドレス取得がまだの場合
                if (String.IsNullOrEmpty(googleOAuthSelfEmail))
                {
                    // 認証情報からメールアドレスを取得
                    try
                    {
                        var oauth2Service = new Oauth2Service(new BaseClientService.Initializer() { HttpClientInitializer = googleOAuthCredential });
                        var request = oauth2Service.Userinfo.Get();
                        var task = request.ExecuteAsync();
                        // .Result blocks until the request finishes; a failure arrives wrapped in
                        // an AggregateException and is caught below.
                        googleOAuthSelfEmail = task.Result.Email;
                    }
                    catch (Exception ex)
                    {
                        log.Error("自己メールアドレス取得処理エラー: " + ex.ToString());
                        logging("Google認証ユーザのメールアドレス取得に失敗したため、テストメール送信できませんでした。");
                        return ERR;
                    }
                }

                mimeMessage.To.Add(new MailboxAddress("", googleOAuthSelfEmail));
            }

            // The subject is set as a UTF-8 header, and MimeKit encodes it as needed.
            mimeMessage.Headers.Replace(MimeKit.HeaderId.Subject, Encoding.UTF8, subject);

            if (pType != TEST)
            {
                Multipart mixedContent = new Multipart();
                MultipartAlternative altPartContent = new MultipartAlternative();

                if (!String.IsNullOrEmpty(plainBody))
                {
                    TextPart textPlainPart = new MimeKit.TextPart(MimeKit.Text.TextFormat.Plain);
                    // Only line endings are unified here; no dot-stuffing is needed, because the
                    // Gmail API takes the whole message rather than an SMTP DATA stream.
                    plainBody = ReplaceMailBody(plainBody);
                    textPlainPart.SetText(Encoding.UTF8, plainBody);
                    textPlainPart.ContentTransferEncoding = ContentEncoding.Base64;
                    altPartContent.Add(textPlainPart);
                }

                if (!String.IsNullOrEmpty(htmlBody))
                {
                    MimeKit.TextPart textHtmlPart = new MimeKit.TextPart(MimeKit.Text.TextFormat.Html);
                    htmlBody = ReplaceMailBody(htmlBody);
                    textHtmlPart.SetText(Encoding.UTF8, htmlBody);
                    textHtmlPart.ContentTransferEncoding = ContentEncoding.Base64;
                    altPartContent.Add(textHtmlPart);
                }

                mixedContent.Add(altPartContent);

                // Same naming rule as in setContent; a .zip path is streamed from disk, and other
                // text becomes code page 932 bytes.
                if (!string.IsNullOrEmpty(fileData))
                {
                    bool isZip = fileData.EndsWith(".zip", StringComparison.OrdinalIgnoreCase);

                    //添付時
                    string attachFileName = "";
                    switch (reportType)
                    {
                        case DAILY:
                            attachFileName = isZip ? "USB_OperationLog.zip" : "USB_OperationLog.csv";
                            break;
                        case MONTHLY:
                            attachFileName = isZip ? "AssetInformation.zip" : "AssetInformation.csv";
                            break;
                        default:
                            break;
                    }

                    MimePart mimePart = new MimePart();
                    mimePart.FileName = attachFileName;
                    if (isZip)
                    {
                        mimePart.Content = new MimeContent(File.OpenRead(fileData), ContentEncoding.Default);
                    }
                    else
                    {
                        mimePart.Content = new MimeContent(new MemoryStream(Encoding.GetEncoding(932).GetBytes(fileData)), ContentEncoding.Default);
                    }
                    mimePart.ContentDisposition = new ContentDisposition(ContentDisposition.Attachment);
                    mimePart.ContentTransferEncoding = ContentEncoding.Base64;
                    mixedContent.Add(mimePart);
                }

                mimeMessage.Body = mixedContent;
            }
            else
            {
                TextPart textPlainPart = new MimeKit.TextPart(MimeKit.Text.TextFormat.Plain);
                string testMailContent = ReplaceMailBody(global::MailSend.Properties.Resources.TestMailContent);
                textPlainPart.SetText(Encoding.UTF8, testMailContent);
                textPlainPart.ContentTransferEncoding = ContentEncoding.Base64;
                mimeMessage.Body = textPlainPart;
            }

            // 送信実行
            string rawString = Convert.ToBase64String(Encoding.UTF8.GetBytes(mimeMessage.ToString())).Replace('+', '-').Replace('/', '_').Replace("=", "");
            // "me" names the authorized account; Execute blocks and throws on API errors, which
            // send turns into ERR.
            Google.Apis.Gmail.v1.Data.Message gmailMessage = gmailService.Users.Messages.Send(new Google.Apis.Gmail.v1.Data.Message { Raw = rawString }, "me").Execute();

            logging("Gmail APIメール送信完了 Result ID: " + gmailMessage.Id);

            return result;
        }

        /// <summary>
        /// 送信する前に、MailBody部分を置換する
        /// </summary>
        /// <param name="body">本文</param>
        /// <returns>置き換え後の本文</returns>
        private static string ReplaceMailBody(string body)
        {
            // 改行統一のためにCRLFにエンコード
            body = body.Replace("\r\n", "\n");
            // Example: "a\nb\r\nc" first becomes "a\nb\nc", then "a\r\nb\r\nc"; without the first
            // step an existing CRLF would become CR, CR, LF.
            body = body.Replace("\n", "\r\n");
            return body;
        }

        /// <summary>
        /// Gmail OAuth認証を実行
        /// </summary>
        /// <param name="pAct">ログ出力先</param>
        /// <param name="reauthorize">再認証実施フラグ</param>
        /// <returns>エラーがあればエラーコードを返す</returns>
        public static int GoogleAuthorize(System.Action<string> pAct, bool reauthorize = false)
        {
            // A null pAct keeps whatever callback was set before.
            if (pAct != null) action = pAct;

            // 再認証の場合はキャッシュファイルを削除
            if (reauthorize && HasGmailOAuthAuthorized)
            {
                try
                {
                    // Deleting the token file forces a browser sign-in below; if the deletion
                    // fails, the old token stays and ERR is returned.
                    File.Delete(GMAIL_OAUTH_CASH_FILE_PATH);
                }
                catch (Exception ex)
                {
                    logging("Google OAuth 2.0認証キャッシュファイル削除エラー: " + ex.Message);
                    return ERR;
                }

                googleOAuthSelfEmail = null;
            }

            // With a cached credential and no reauthorize request, nothing runs and PASS is
            // returned at once.
            if (googleOAuthCredential == null || reauthorize)
            {
                string authorizeMethodName = "認証情報取得";
                // The log wording tells loading a stored token apart from a first browser sign-in.
                if (!HasGmailOAuthAuthorized) authorizeMethodName = "認証処理"; // 用語の整備(認証/Authorizeの再定義)

                logging("Google OAuth 2.0" + authorizeMethodName + "開始"); // Google OAuth 2.0認証処理または、同認証情報取得処理開始

                ClientSecrets clientSecrets = new ClientSecrets()
                {
                    ClientId = GmailOAuthClientId,
                    ClientSecret = GmailOAuthClientSecret
                };

                bool hasError = false;

                if (reauthorize)
                    logging("ユーザ操作待機中 (最大2分間待機します)");

                // 2分経過したら認証処理を取り消す
                var cancellation = new System.Threading.CancellationTokenSource();

                // NOTE: Invoke()だと認証画面OpenでFreezeしてしまう
                var t = new System.Threading.Thread(() =>
                {
                    // Runs on its own foreground thread and blocks there on .Result, so the
                    // calling thread can wait through Join with a time limit. hasError and
                    // googleOAuthCredential are written on this thread and read after Join
                    // returns.
                    try
                    {
                        // 認証処理実行(キャッシュファイルを参照しトークンが有効なら認証スキップ、ダメならブラウザ認証を促す)
                        googleOAuthCredential = GoogleWebAuthorizationBroker.AuthorizeAsync(clientSecrets: clientSecrets, scopes: GMAIL_OAUTH_SCOPE, user: GMAIL_OAUTH_USER, taskCancellationToken: cancellation.Token, dataStore: GMAIL_OAUTH_CASH_FILE).Result;
                    }
                    catch (Exception ex)
                    {
                        log.Error("Google認証ブラウザ処理でエラー: " + ex.Message, ex);
                        // access_denied in the inner exception means the user declined in the
                        // browser, so a cancellation message is logged.
                        if (ex.InnerException?.Message?.Contains("access_denied") == true)
                        {
                            logging("キャンセルされました。");
                        }
                        hasError = true;
                    }
                });
                t.IsBackground = false;

                t.Start();
                // After two minutes the sign-in is cancelled, which ends the thread, and the call
                // returns ERR.
                if (t.Join(GMAIL_OAUTH_WAIT_MIL_SEC) == false)
                {
                    // 認証操作なく2分経過した場合の処理
                    cancellation.Cancel();
                    logging("ユーザ操作待機タイムオーバー");
                    hasError = true;
                }

                if (hasError)
                {
                    logging("Google OAuth 2.0認証処理エラー。認証完了しておりませんので再度お試しください。");
                    return ERR;
                }

                logging("Google OAuth 2.0" + authorizeMethodName + "完了"); // Google OAuth 2.0認証処理または、同認証情報取得処理完了
            }
            return PASS;
        }
    }
}
