/*
 * Holds the license key typed into the main window and handles its OK command. OK trims the key,
 * stores it under the local machine registry when it is exactly 20 characters long, sets exit code
 * 1 and asks the view to close through the Livet messenger. Initialize clears the key.
 */
using System;
using System.Windows;
using Livet;
using Livet.Commands;
using Livet.Messaging;
using Livet.Messaging.IO;
using Livet.Messaging.Windows;
using Microsoft.Win32;
using AutoDailyDevKit;

namespace LicenseInput.ViewModels
{
    public class MainWindowViewModel : ViewModel
    {
        #region "Variable"

        /// <summary>
        /// ライセンスキー
        /// </summary>
        private string _LicenseKey;

        #endregion

        #region "Property"

        /// <summary>
        /// ライセンスキーアクセスキー
        /// </summary>
        public string LicenseKey
        {
            get
            {
                return _LicenseKey;
            }
            set
            {
                // Change notification is raised only when the value actually differs, so assigning
                // the same string does not refresh bindings.
                if (_LicenseKey != value)
                {
                    _LicenseKey = value;
                    RaisePropertyChanged("LicenseKey");
                }
            }
        }

        #region "Label"

        /// <summary>
        /// OEM判定
        /// </summary>
        public bool IsElrenex
        {
            get
            {
                // True only when the global OEM type is Type1.
                return GlobalParams.OemType == OemType.Type1;
            }
        }

        #endregion

        #endregion

        #region "Command"

        /// <summary>
        /// OK
        /// </summary>
        private ViewModelCommand _OKCommand;

        public ViewModelCommand OKCommand
        {
            get 
            {
                // The command is created on first access and the same instance is returned
                // afterwards.
                if (_OKCommand == null)
                    _OKCommand = new ViewModelCommand(OK);

                return _OKCommand;
            }
        }

        #endregion

        #region "Method"

        /// <summary>
        /// OKクリック
        /// </summary>
        public void OK()
        {
            // Surrounding whitespace is removed before the length check, so 20 characters padded
            // with spaces still count as 20.
            string strLicenseKey = LicenseKey.Trim();

            // A key of any other length is not written, but the window still closes below.
            if (strLicenseKey.Length == 20)
            {
                try
                {
                    // CreateSubKey opens the key or creates it if absent; any exception here is
                    // swallowed, so the window closes even when the write fails.
                    using (RegistryKey reg = Registry.LocalMachine.CreateSubKey(GlobalParams.REG_PATH))
                    {
                        reg.SetValue("LicenseKey", strLicenseKey);
                    }
                }
                catch
                {
                }
            }

            // Exit code 1 is set whether or not the key was saved.
            Environment.ExitCode = 1;
            // The "Close" message key must match a messenger trigger in the view for the window to
            // close.
            this.Messenger.Raise(new WindowActionMessage(WindowAction.Close, "Close"));
        }

        /// <summary>
        /// 入力初期表示
        /// </summary>
        public void Initialize()
        {
            LicenseKey = "";
        }

        #endregion
    }
}
