/*
 * Holds one outgoing-mail configuration: the sender, the SMTP server and its credentials, the
 * choice of SSL or TLS, SMTP authentication, POP-before-SMTP, the subject and the recipient lists.
 * The Yahoo, Gmail and Hotmail properties return fixed preset values and never change the settable
 * properties, so a caller has to copy them across. GetSettingsInfo turns the connection settings
 * into a text block for error output. It masks the identity fields and leaves out the password and
 * the recipients.
 */
using System;
using System.Collections.Generic;

namespace MailSend
{
	/// <summary>
	/// 送信メール設定情報格納クラス
	/// </summary>
	public class SmtpInfo
	{

		/// <summary>
		/// 465 is the standard port for SMTP over implicit TLS. 587 is the submission port, where
		/// the session starts in plain text and is then upgraded with STARTTLS.
		/// </summary>
		private const int					SSL_PORT		= 465;
		private const int					TLS_PORT		= 587;

		// SMTP認証種類
		public const int 					AUTH_PLAIN		= 1;		// PLAIN認証
		/// <summary>
		/// Together with AUTH_PLAIN, these values (1, 2, 4, 8) are distinct bits, so a set of
		/// mechanisms fits in one int; for example, PLAIN | CRAM_MD5 = 5.
		/// </summary>
		public const int 					AUTH_LOGIN		= 2;		// LOGIN認証
		public const int 					AUTH_CRAM_MD5	= 4;		// CRAM_MD5認証
		public const int 					AUTH_DIGEST_MD5	= 8;		// DIGEST_MD5認証

		/// <summary>
		/// gmail.com利用フラグ
		/// </summary>
		public bool		useGmailOAuth
		{
			set;
			get;
		}
		/// <summary>
		/// ユーザ名
		/// </summary>
		public string	userName
		{
			set;
			get;
		}
		/// <summary>
		/// ユーザメールアドレス
		/// </summary>
		public string	userMailAddress
		{
			set;
			get;
		}
		/// <summary>
		/// SMTP接続先名
		/// </summary>
		public	string	smtpHost
		{
			set;
			get;
		}
		/// <summary>
		/// SMTP接続先ポート
		/// </summary>
		public	int		smtpPort
		{
			// Until it is assigned, the port is 0; nothing in this class fills it in from SSL_PORT
			// or TLS_PORT.
			set;
			get;
		}
		/// <summary>
		/// SMTP認証ユーザ名
		/// </summary>
		public	string	smtpUserId
		{
			set;
			get;
		}
		/// <summary>
		/// SMTP認証パスワード
		/// </summary>
		public	string	smtpPwd
		{
			set;
			get;
		}
		/// <summary>
		/// SMTPサーバーと通信を行うときssl通信を利用する。
		/// </summary>
		public	bool	useSsl
		{
			// useSsl and useTls are independent, and this class does not stop both from being
			// true; each preset sets exactly one of them.
			set;
			get;
		}
		/// <summary>
		/// SMTPサーバーと通信を行うときtls通信を利用する。
		/// </summary>
		public	bool	useTls
		{
			set;
			get;
		}
		/// <summary>
		/// SMTP認証を利用する
		/// </summary>
		public	bool	useSmtpAuth
		{
			set;
			get;
		}
		/// <summary>
		/// SMTP通信の前にPOP before SMTP認証を利用する
		/// </summary>
		public	bool	usePbs
		{
			set;
			get;
		}
		/// <summary>
		/// POP BEFORE SMTP接続先名
		/// </summary>
		public	string	popHost
		{
			set;
			get;
		}
		/// <summary>
		/// POP BEFORE SMTP接続先ポート
		/// </summary>
		public	int		popPort
		{
			set;
			get;
		}
		/// <summary>
		/// メール件名
		/// </summary>
		public	string	subject
		{
			set;
			get;
		}
		/// <summary>
		/// To
		/// </summary>
		public	List<string>	to
		{
			// The To, Cc and Bcc lists are null until they are assigned.
			set;
			get;
		}
		/// <summary>
		/// Cc
		/// </summary>
		public	List<string>	cc
		{
			set;
			get;
		}
		/// <summary>
		/// Bcc
		/// </summary>
		public	List<string>	bcc
		{
			set;
			get;
		}
		/// <summary>
		/// YahooSMTPサーバーの情報
		/// </summary>
		public	string	YahooSmtpHost
		{
			get
			{
				// The Yahoo preset is implicit SSL on 465 with SMTP authentication.
				return "smtp.mail.yahoo.co.jp";
			}
		}
		public	int		YahooSmtpPort
		{
			get
			{
				return SmtpInfo.SSL_PORT;
			}
		}
		public	bool	YahooSsl
		{
			get
			{
				return true;
			}
		}
		public	bool	YahooTls
		{
			get
			{
				return false;
			}
		}
		public	bool	YahooSmtpAuth
		{
			get
			{
				return true;
			}
		}
		public	bool	YahooPbs
		{
			get
			{
				return false;
			}
		}

		// Gmail
		public	string	GmailSmtpHost
		{
			get
			{
				// The Gmail preset is the same as Yahoo: SSL on 465, with authentication and no
				// POP-before-SMTP.
				return "smtp.gmail.com";
			}
		}
		public	int		GmailSmtpPort
		{
			get
			{
				return SmtpInfo.SSL_PORT;
			}
		}
		
		public	bool	GmailSsl
		{
			get
			{
				return true;
			}
		}
		public	bool	GmailTls
		{
			get
			{
				return false;
			}
		}
		public	bool	GmailSmtpAuth
		{
			get
			{
				return true;
			}
		}
		public	bool	GmailPbs
		{
			get
			{
				return false;
			}
		}

		// Outlook
		public	string	HotmailSmtpHost
		{
			get
			{
				// The Hotmail preset differs from the other two: it uses TLS on 587 rather than
				// SSL on 465.
				return "smtp.office365.com";
			}
		}
		public	int		HotmailSmtpPort
		{
			get
			{
				return SmtpInfo.TLS_PORT;
			}
		}
		public	bool	HotmailSsl
		{
			get
			{
				return false;
			}
		}
		public	bool	HotmailTls
		{
			get
			{
				return true;
			}
		}
		public	bool	HotmailSmtpAuth
		{
			get
			{
				return true;
			}
		}
		public	bool	HotmailPbs
		{
			get
			{
				return false;
			}
		}


		/// <summary>
		/// 設定内容をテキスト情報にして返す（エラー出力用）
		/// </summary>
		/// <returns>設定内容</returns>
		public string GetSettingsInfo()
		{
			string		wk_ret = "";

			// Any exception is swallowed, so the caller gets the lines built before the failure
			// instead of an exception.
			try
			{
				wk_ret = wk_ret + "useGmailOAuth   : " + this.useGmailOAuth.ToString() + "\r\n";
				// The user name, mail address and SMTP user id pass through CommonFunc.MaskString,
				// while the host names and ports are written unmasked.
				wk_ret = wk_ret + "userName        : " + CommonFunc.MaskString(this.userName) + "\r\n";
				wk_ret = wk_ret + "userMailAddress : " + CommonFunc.MaskString(this.userMailAddress) + "\r\n";
				wk_ret = wk_ret + "smtpHost        : " + this.smtpHost + "\r\n";
				// Concatenation turns the int port into decimal text, so an unset port shows as
				// "0".
				wk_ret = wk_ret + "smtpPort        : " + this.smtpPort  + "\r\n";
				wk_ret = wk_ret + "smtpUserId      : " + CommonFunc.MaskString(this.smtpUserId) + "\r\n";
				wk_ret = wk_ret + "useSsl          : " + this.useSsl.ToString() + "\r\n";
				wk_ret = wk_ret + "useTls          : " + this.useTls.ToString() + "\r\n";
				wk_ret = wk_ret + "useSmtpAuth     : " + this.useSmtpAuth.ToString() + "\r\n";
				wk_ret = wk_ret + "usePbs          : " + this.usePbs.ToString() + "\r\n";
				wk_ret = wk_ret + "popHost         : " + this.popHost + "\r\n";
				wk_ret = wk_ret + "popPort         : " + this.popPort + "\r\n";
			}
			catch(Exception)
			{
				// 何もしない
			}

			return(wk_ret);
		}
	}
}
