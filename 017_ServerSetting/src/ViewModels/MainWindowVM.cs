/*
 * Backs the server settings window. The constructor fills the bindable fields from the server info
 * read through GetServerInfosFromReg, or keeps the defaults when that read fails. OK validates the
 * host, port and proxy input, writes everything through CommonFunc.WriteToReg and launches the
 * pseudo installer inside a ProcessingSplash dialog. The splash action hands its results back to
 * OK through the captured locals detailError and failedMessage, which OK reads only after
 * ShowDialog returns. Each property raises PropertyChanged only when the new value differs from
 * the old one.
 */
using Livet;
using Livet.Commands;
using Livet.Messaging;
using Livet.Messaging.Windows;
using System;
using System.Windows;
using ServerSetting;
using ServerSetting.Properties;
using AutoDailyDevKit;
using NorlaDor;
using static NorlaDor.HttpUtility;
using NorlaDor.UI;

namespace ServerSetting.ViewModels
{
	public class MainWindowVM : ViewModel
	{
		/* Commands, Properties & Fields */

		#region HostAddress変更通知プロパティ
		private string _HostAddress;
		/// <summary>
		/// ホスト名
		/// </summary>
		public string HostAddress
		{
			get
			{ return _HostAddress; }
			set
			{ 
				// Equal values return early so no notification fires; every property below follows
				// the same pattern.
				if (_HostAddress == value)
					return;
				_HostAddress = value;
				RaisePropertyChanged("HostAddress");
			}
		}
		#endregion

		#region Port変更通知プロパティ
		private string _Port;
		/// <summary>
		/// Port番号
		/// </summary>
		public string Port
		{
			get
			{ return _Port; }
			set
			{ 
				if (_Port == value)
					return;
				_Port = value;
				RaisePropertyChanged("Port");
			}
		}
		#endregion

		#region AccountId変更通知プロパティ
		private string _AccountId;
		/// <summary>
		/// アカウントID
		/// </summary>
		public string AccountId
		{
			get
			{ return _AccountId; }
			set
			{ 
				if (_AccountId == value)
					return;
				_AccountId = value;
				RaisePropertyChanged("AccountId");
			}
		}
		#endregion

		#region AppName変更通知プロパティ
		private string _AppName;
		/// <summary>
		/// アプリケーション名
		/// </summary>
		public string AppName
		{
			get
			{ return _AppName; }
			set
			{ 
				if (_AppName == value)
					return;
				_AppName = value;
				RaisePropertyChanged("AppName");
			}
		}
		#endregion

		#region ConnectBySsl変更通知プロパティ
        private bool _ConnectBySSL;
		/// <summary>
		/// SSL通信をするか
		/// </summary>
		public bool ConnectBySsl
		{
			get
			{ return _ConnectBySSL; }
			set
			{ 
				if (_ConnectBySSL == value)
					return;
				_ConnectBySSL = value;
				// The notified name must be the public property's name, not the field's, for bound
				// controls to refresh.
				RaisePropertyChanged("ConnectBySsl");
			}
		}
		#endregion

        #region ProxyManual変更通知プロパティ
        /// <summary>
        /// Decides whether OK validates ProxyAddress and ProxyPort and copies them into the saved
        /// settings.
        /// </summary>
        private bool _ProxyManual;
        /// <summary>
        /// プロキシを手動設定するか
        /// </summary>
        public bool ProxyManual
        {
            get
            { return _ProxyManual; }
            set
            {
                if (_ProxyManual == value)
                    return;
                _ProxyManual = value;
                RaisePropertyChanged("ProxyManual");
            }
        }
        #endregion

        #region ProxyAddress変更通知プロパティ
        private string _ProxyAddress;
        /// <summary>
        /// プロキシアドレス
        /// </summary>
        public string ProxyAddress
        {
            get
            { return _ProxyAddress; }
            set
            {
                if (_ProxyAddress == value)
                    return;
                _ProxyAddress = value;
                RaisePropertyChanged("ProxyAddress");
            }
        }
        #endregion

        #region ProxyPort変更通知プロパティ
        private string _ProxyPort;
        /// <summary>
        /// プロキシポート
        /// </summary>
        public string ProxyPort
        {
            get
            { return _ProxyPort; }
            set
            {
                if (_ProxyPort == value)
                    return;
                _ProxyPort = value;
                RaisePropertyChanged("ProxyPort");
            }
        }
        #endregion

        #region ProxyAuthentication変更通知プロパティ
        /// <summary>
        /// When true, OK requires a non-empty ProxyUser and copies the user and password into the
        /// saved settings.
        /// </summary>
        private bool _ProxyAuthentication;
        /// <summary>
        /// プロキシ認証をするか
        /// </summary>
        public bool ProxyAuthentication
        {
            get
            { return _ProxyAuthentication; }
            set
            {
                if (_ProxyAuthentication == value)
                    return;
                _ProxyAuthentication = value;
                RaisePropertyChanged("ProxyAuthentication");
            }
        }
        #endregion

        #region ProxyUser変更通知プロパティ
        private string _ProxyUser;
        /// <summary>
        /// プロキシユーザー
        /// </summary>
        public string ProxyUser
        {
            get
            { return _ProxyUser; }
            set
            {
                if (_ProxyUser == value)
                    return;
                _ProxyUser = value;
                RaisePropertyChanged("ProxyUser");
            }
        }
        #endregion

        #region ProxyPassword変更通知プロパティ
        private string _ProxyPassword;
        /// <summary>
        /// プロキシパスワード
        /// </summary>
        public string ProxyPassword
        {
            get
            { return _ProxyPassword; }
            set
            {
                if (_ProxyPassword == value)
                    return;
                _ProxyPassword = value;
                RaisePropertyChanged("ProxyPassword");
            }
        }
        #endregion

        /// <summary>
        /// Hold the host and port as first read in the constructor; later edits to HostAddress and
        /// Port do not change them.
        /// </summary>
        public string LastHostAddress { get; set; }
		public string LastPort { get; set; }

		#region OKCommand
		private ViewModelCommand _OKCommand;

		/// <summary>
		/// Created on first access, and the same instance is returned afterwards.
		/// </summary>
		public ViewModelCommand OKCommand
		{
			get
			{
				if (_OKCommand == null)
					_OKCommand = new ViewModelCommand(OK);
				return _OKCommand;
			}
		}

		/// <summary>
		/// Checks the input, saves it to the registry and runs the installer while a splash dialog
		/// is shown, then maps any detail error to a message. The window closes only when the
		/// settings were written, the installer was started and detailError stays 0.
		/// </summary>
		public void OK()
		{
			// Host and port are checked as strings here, before anything is written or launched.
			if (!StringUtility.IsHostNameOrIpAddress(HostAddress) || !StringUtility.IsPort(Port))
			{
				MessageBox.Show(string.Format(Resources.UiMsgInputHostOrPort), AutoDailyDevKit.GlobalParams.ProductName);
				return;
			}

            if (ProxyManual)
            {
                // Runs only with ProxyManual set, which is also the only case where the splash
                // action calls int.Parse on ProxyPort.
                if (!StringUtility.IsHostNameOrIpAddress(ProxyAddress) || !StringUtility.IsPort(ProxyPort))
                {
                    MessageBox.Show(string.Format(Resources.UiMsgInputProxyHostOrPort), AutoDailyDevKit.GlobalParams.ProductName);
                    return;
                }
            }

            // Only the user name is required; an empty proxy password is accepted.
            if (ProxyAuthentication && ProxyUser == "")
            {
                MessageBox.Show(string.Format(Resources.UiMsgInputProxyAccountId), AutoDailyDevKit.GlobalParams.ProductName);
                return;
            }

			// Filled by LaunchPseudoInstaller's out parameter; it stays 0 if the registry write
			// fails or the launch throws first.
			int detailError = 0;
			// Set inside the splash action when the settings cannot be written or the installer
			// cannot be started, and shown after ShowDialog returns.
			string failedMessage = null;
			// Starts from defaults: no manual proxy, empty address, port 80, no authentication. A
			// field is overwritten only when its switch is on, so an address typed while
			// ProxyManual is off is saved as "" with port 80.
			var settings = new ProxySettings(false, "", 80, false, "", "");
			// The lambda reads the view model's properties and assigns the locals above.
			var dialog = new ProcessingSplash("processing...", new Action(() =>
			{
                settings.ProxyManual       = ProxyManual;
                if (settings.ProxyManual)
                {
                    settings.ProxyAddress = ProxyAddress;
                    settings.ProxyPort    = int.Parse(ProxyPort);
                }
                settings.ProxyAuthentication = ProxyAuthentication;
                if (settings.ProxyAuthentication)
                {
                    settings.ProxyUser = ProxyUser;
                    settings.ProxyPassword = ProxyPassword;
                }
				// If the registry write fails, the installer is not started and failedMessage tells
				// the user, so the window stays open.
				if (CommonFunc.WriteToReg(HostAddress, Port, AccountId, AppName, ConnectBySsl, settings))
				{
					// With App.IgnoreClientKey set, the installer receives "/Installing true"
					// instead.
					string args = "/Installing";
					if (App.IgnoreClientKey)
						args = "/Installing true";
					int returnCode = 0;
					try
					{
						if (AutoDailyDevKit.CommonFunc.LaunchPseudoInstaller(args, out returnCode, out detailError))
						{
							// Return code 0 sets the process exit code to 1, and 100 sets it to
							// 100; any other code leaves the exit code as it was.
							if (returnCode == 0)
								Environment.ExitCode = 1;
							else if (returnCode == 100)
								Environment.ExitCode = 100;
						}
						else
						{
							failedMessage = Resources.MsgFailedToLaunchInstaller;
						}
					}
					catch (Exception exception)
					{
                        // Exceptions are logged and set failedMessage, so the splash still completes
                        // and OK shows the message instead of closing the window.
                        ServerSettingLogger.Log.Error("OK method error", exception);
						failedMessage = Resources.MsgFailedToLaunchInstaller;
					}
				}
				else
				{
					failedMessage = Resources.MsgFailedToWriteToReg;
				}
			}))
			{
				Owner = null
			};
			dialog.ShowDialog();
			var complete = dialog.complete;
			dialog.Close();

			// A failure message takes precedence over detailError, and returning here keeps the
			// window open.
			if (failedMessage != null)
			{
				MessageBox.Show(failedMessage, AutoDailyDevKit.GlobalParams.ProductName);
				return;
			}

			if (detailError != 0)
			{
				// Any code not listed in the switch keeps this empty string.
				string msg = "";
				switch (detailError)
				{
					case -1:
						msg = Resources.MsgNotExistServerUrl;
						break;
					case -5:
						msg = Resources.MsgNoResponse;
						break;
					case -6:
						msg = Resources.MsgFailedToDeserialize;
						break;
					case -8:
						msg = Resources.MsgFailToCreateInstallReport;
						break;
					case 1:
						msg = Resources.UiMsgInvalidAccess;
						break;
					case 2:
						msg = Resources.UiMsgInvalidAuthKey;
						break;
					case 3:
						msg = Resources.UiMsgInvalidAccountId;
						break;
					case 4:
						msg = Resources.UiMsgFailedToFetchClientInfo;
						break;
					case 5:
						msg = Resources.UiMsgFailedToFetchPolicyInfo;
						break;
					case 6:
						msg = Resources.UiMsgLicenseOver;
						break;
					case 7:
						msg = Resources.UiMsgDemoExpired;
						break;
					case 8:
						msg = Resources.UiMsgLicenseExpired;
						break;
				}
				// The message resource is formatted with the code as argument {0}; for example, -5
				// selects MsgNoResponse and passes -5.
				MessageBox.Show(string.Format(msg, detailError), AutoDailyDevKit.GlobalParams.ProductName);
				return;
			}

			// Reached only without a failure message and with detailError 0; the view closes the
			// window when it receives the WindowActionMessage with key "Close".
			Messenger.Raise(new WindowActionMessage(WindowAction.Close, "Close"));
		}
		#endregion

		/* コンストラクタ */
		public MainWindowVM()
		{
			// Defaults used when nothing can be read back; AppName starts as "akad".
			HostAddress = "";
			Port = "";
			AccountId = "";
			AppName = "akad";
			ConnectBySsl = false;

			LastHostAddress = "";
			LastPort = "";

			ProxyManual = false;
			ProxyAddress = "";
			ProxyPort = "";
			ProxyAuthentication = false;
			ProxyUser = "";
			ProxyPassword = "";

			ServerInfos serverInfos;
			// When this read fails, every field keeps the default set above.
			if (AutoDailyDevKit.CommonFunc.GetServerInfosFromReg(out serverInfos))
			{
				HostAddress = serverInfos.Host;
				// Numeric ports from the stored info become strings for binding; for example, 8080
				// becomes "8080", which IsPort in OK checks again.
				Port = serverInfos.Port.ToString();
				AccountId = serverInfos.AccountId;
				AppName = serverInfos.AppName;
				ConnectBySsl = serverInfos.ConnectBySsl;
				LastHostAddress = serverInfos.Host;
				LastPort = serverInfos.Port.ToString();
                ProxyManual = serverInfos.ProxySettings.ProxyManual;
                ProxyAddress = serverInfos.ProxySettings.ProxyAddress;
                ProxyPort = serverInfos.ProxySettings.ProxyPort.ToString();
                ProxyAuthentication = serverInfos.ProxySettings.ProxyAuthentication;
                ProxyUser = serverInfos.ProxySettings.ProxyUser;
                ProxyPassword = serverInfos.ProxySettings.ProxyPassword;
			}
		}

		/// <summary>
		/// Has no body; all setup happens in the constructor.
		/// </summary>
		public void Initialize()
		{
		}
	}
}
