/*
 * Backs a mail settings screen whose SMTP and POP fields edit one entry of the user settings'
 * SmtpInfoList, chosen by casting CheckedType to an index. Each editable property keeps the text
 * as typed in its own field and writes a trimmed copy into that entry, so the stored settings
 * change on every edit. Switching CheckedType reloads all fields from the newly chosen entry
 * through ChangeSmtpInfo, and the constructor performs the same load before adding three
 * report-setting child view models. Two commands hide the active window, raise a transition
 * message that opens a test-mail log window, then show the hidden window again. The test command
 * is disabled for GMAIL_OAUTH until OAuth authorization is reported.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Livet;
using AutoDailyDevKit;
using Livet.Commands;
using Livet.Messaging;
using System.Windows;

namespace AutoDaily.ViewModels
{
    public class MailVM : ViewModel
    {
        /// <summary>
        /// The value is kept only in the shared user settings, not in a field, so a change made
        /// there by other code is seen here on the next read.
        /// </summary>
        public EnumSettingType CheckedType
        {
            get 
            {
                return ((ConfigurableUserSettings)GlobalSettings.User).CheckedType;
            }
            set
            {
                ((ConfigurableUserSettings)GlobalSettings.User).CheckedType = value;
                // Reloading after the store makes every field show the new provider's entry. For
                // GMAIL_OAUTH the reload returns at once, so the fields keep showing the previous
                // provider's values.
                ChangeSmtpInfo(((ConfigurableUserSettings)GlobalSettings.User).CheckedType);
                // Raised last, after the fields have already raised their own notifications during
                // the reload.
                base.RaisePropertyChanged("CheckedType");
            }
        }

        private string userName;
        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                // The field keeps the text as typed, spaces included, while only the trimmed copy
                // is stored. The value must not be null, since Trim is called on it.
                userName = value;
                (((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList)[(int)CheckedType].UserName = value.Trim();
                base.RaisePropertyChanged("UserName");
            }
        }

        private string mailAddress;
        public string MailAddress
        {
            get
            {
                return mailAddress;
            }
            set
            {
                // Unlike most setters here, an unchanged value returns early, so nothing is
                // written back and no notification fires.
                if (mailAddress == value)
                {
                    return;
                }
                mailAddress = value;
                (((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList)[(int)CheckedType].MailAddress = value.Trim();
                base.RaisePropertyChanged("MailAddress");
            }
        }

        private string smtpServerAddress;
        public string SmtpServerAddress
        {
            get
            {
                return smtpServerAddress;
            }
            set
            {
                smtpServerAddress = value;
                (((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList)[(int)CheckedType].SmtpServerAddress = value.Trim();
                base.RaisePropertyChanged("SmtpServerAddress");
            }
        }

        private string smtpPortAddress;
        public string SmtpPortAddress
        {
            get
            {
                return smtpPortAddress;
            }
            set
            {
                if (smtpPortAddress == value)
                {
                    return;
                }
                // A value that IsPort rejects is dropped: the field, the stored entry and the
                // notification all stay untouched, so the last accepted port remains in both
                // places.
                if (!NorlaDor.StringUtility.IsPort(value))
                {
                    return;
                }
                smtpPortAddress = value;
                (((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList)[(int)CheckedType].SmtpPortAddress = value.Trim();
                base.RaisePropertyChanged("SmtpPortAddress");
            }
        }

        private string authUserAddress;
        public string AuthUserAddress
        {
            get
            {
                return authUserAddress;
            }
            set
            {
                authUserAddress = value;
                (((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList)[(int)CheckedType].AuthUserAddress = value.Trim();
                base.RaisePropertyChanged("AuthUserAddress");
            }
        }

        private string authUserPassword;
        public string AuthUserPassword
        {
            get
            {
                return authUserPassword;
            }
            set
            {
                authUserPassword = value;
                (((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList)[(int)CheckedType].AuthUserPassword = value.Trim();
                base.RaisePropertyChanged("AuthUserPassword");
            }
        }

        /// <summary>
        /// Filled once by the constructor with the daily, weekly and monthly report settings, in
        /// that order; the collection reference never changes.
        /// </summary>
        private ObservableCollection<Object> children = new ObservableCollection<Object>();
        public ObservableCollection<Object> Children
        {
            get
            {
                return this.children;
            }
        }

        public List<String> SmtpOverSslList
        {
            get
            {
                // A new list is built on each read. Position 0 is the disabled text and 1 the
                // enabled text, matching the values SmtpOverSslSelectedIndex stores.
                return new List<String>
                {
                    Properties.Resources.UiTextDisable,
                    Properties.Resources.UiTextEnable
                };
            }
        }

        public List<String> StartTlsList
        {
            get
            {
                // Position 0 is the disabled text and 1 the automatic text. SmtpAuthList hands out
                // this same content, so both choosers give an index the same meaning.
                return new List<String>
                {
                    Properties.Resources.UiTextDisable,
                    Properties.Resources.UiTextAutomatically
                };
            }
        }

        public List<String> SmtpAuthList
        {
            get
            {
                return this.StartTlsList;
            }
        }

        private Int32 smtpOverSslSelectedIndex;
        public int SmtpOverSslSelectedIndex
        {
            get
            {
                return this.smtpOverSslSelectedIndex;
            }
            set
            {
                smtpOverSslSelectedIndex = value;
                (((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList)[(int)CheckedType].SmtpOverSslSelectedIndex = value;
                base.RaisePropertyChanged("SmtpOverSslSelectedIndex");
            }
        }

        private Int32 startTlsSelectedIndex;
        public int StartTlsSelectedIndex
        {
            get
            {
                return this.startTlsSelectedIndex;
            }
            set
            {
                startTlsSelectedIndex = value;
                (((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList)[(int)CheckedType].StartTlsSelectedIndex = value;
                base.RaisePropertyChanged("StartTlsSelectedIndex");
            }
        }

        private Int32 smtpAuthenticationSelectedIndex;
        public int SmtpAuthenticationSelectedIndex
        {
            get
            {
                return this.smtpAuthenticationSelectedIndex;
            }
            set
            {
                smtpAuthenticationSelectedIndex = value;
                (((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList)[(int)CheckedType].SmtpAuthenticationSelectedIndex = value;
                base.RaisePropertyChanged("SmtpAuthenticationSelectedIndex");
            }
        }

        private Boolean popBeforeSmtp;
        public bool PopBeforeSmtp
        {
            get
            {
                return this.popBeforeSmtp;
            }
            set
            {
                popBeforeSmtp = value;
                (((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList)[(int)CheckedType].PopBeforeSmtp = value;
                base.RaisePropertyChanged("PopBeforeSmtp");
            }
        }

        private String popServerAddress;
        public string PopServerAddress
        {
            get
            {
                return this.popServerAddress;
            }
            set
            {
                popServerAddress = value;
                (((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList)[(int)CheckedType].PopServerAddress = value.Trim();
                base.RaisePropertyChanged("PopServerAddress");
            }
        }

        private String popPortAddress;
        public string PopPortAddress
        {
            get
            {
                return this.popPortAddress;
            }
            set
            {
                // Unlike SmtpPortAddress, the POP port is stored without any IsPort check or
                // equality guard.
                popPortAddress = value;
                (((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList)[(int)CheckedType].PopPortAddress = value.Trim();
                base.RaisePropertyChanged("PopPortAddress");
            }
        }
    
        //テストメール
        public string testMailText;
        /// <summary>
        /// Writing the public field testMailText directly skips the change notification that this
        /// setter raises.
        /// </summary>
        public string TestMailText
        {
            get { return testMailText; }
            set { testMailText = value; RaisePropertyChanged("TestMailText"); }
        }    

        public bool IsZalmeto
        {
            get
            {
                // True only for the ZALMETO2 OEM type. It is read on every access, with no
                // notification if the OEM type changes.
                return GlobalSettings.OemType == OemType.ZALMETO2;
            }

        }

        public MailVM()
        {
            // 設定とインプットデータの情報をリストに詰める
            ChangeSmtpInfo(((ConfigurableUserSettings)GlobalSettings.User).CheckedType);

            // Each child receives its report type here; MailVM keeps no other reference to them
            // besides this collection.
            children.Add(new MailReportSettingsVM(EnumReportType.DAILY));
            children.Add(new MailReportSettingsVM(EnumReportType.WEEKLY));
            children.Add(new MailReportSettingsVM(EnumReportType.MONTHLY));
            // Assigning through the property clears the text and also raises TestMailText's
            // notification.
            TestMailText = "";
        }

        private void ChangeSmtpInfo(EnumSettingType settingType)
        {
            if (settingType == EnumSettingType.GMAIL_OAUTH)
            { // GG API はアカウント情報を手入力しない (逆にさせない)
                return;
            }
            // Each assignment but the port's goes through the property setter, which writes the
            // value straight back into the same entry. Loading a provider therefore also trims its
            // stored strings.
            UserName = ((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList[(int)settingType].UserName;
            MailAddress = ((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList[(int)settingType].MailAddress;
            SmtpServerAddress = ((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList[(int)settingType].SmtpServerAddress;
            // The port alone is set past its setter, whose check would keep the previous provider's
            // port when this one's is empty or not a port.
            smtpPortAddress = ((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList[(int)settingType].SmtpPortAddress;
            // Needed because writing the field directly raises nothing; without it a bound view
            // would keep showing the previous provider's port. The value is also not written back,
            // so it stays stored untrimmed.
            base.RaisePropertyChanged("SmtpPortAddress");
            AuthUserAddress = ((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList[(int)settingType].AuthUserAddress;
            AuthUserPassword = ((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList[(int)settingType].AuthUserPassword;
            // The three indices and the POP flag are copied as they are, with no trimming or range
            // check.
            SmtpOverSslSelectedIndex = ((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList[(int)settingType].SmtpOverSslSelectedIndex;
            StartTlsSelectedIndex = ((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList[(int)settingType].StartTlsSelectedIndex;
            SmtpAuthenticationSelectedIndex = ((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList[(int)settingType].SmtpAuthenticationSelectedIndex;
            PopBeforeSmtp = ((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList[(int)settingType].PopBeforeSmtp;
            PopServerAddress = ((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList[(int)settingType].PopServerAddress;
            PopPortAddress = ((ConfigurableUserSettings)GlobalSettings.User).SmtpInfoList[(int)settingType].PopPortAddress;
        }

        #region ShowTestMailLogWindowCommand
        /// <summary>
        /// Created on first read and then reused, so RaiseCanExecuteChanged calls reach the same
        /// instance the view is bound to.
        /// </summary>
        private ViewModelCommand _ShowTestMailLogWindowCommand;
        public ViewModelCommand ShowTestMailLogWindowCommand
        {
            get
            {
                if (_ShowTestMailLogWindowCommand == null)
                {
                    // CanExecuteTestMailSendButton メソッドを指定してコマンドを初期化
                    _ShowTestMailLogWindowCommand = new ViewModelCommand(ShowTestMailLogWindow, CanExecuteTestMailSendButton);
                }
                return _ShowTestMailLogWindowCommand;
            }
        }

        /// <summary>
        /// Holds the last result returned by CanExecuteTestMailSendButton. It starts false, so the
        /// first true result also raises CanExecuteChanged.
        /// </summary>
        private bool _PrevCanExecuteTestMailSendButton;

        private bool CanExecuteTestMailSendButton()
        {
            // Any provider other than GMAIL_OAUTH can always send a test mail.
            var result = true;

            // Google を選択しているときは未認証の場合実行不可とする
            if (CheckedType == EnumSettingType.GMAIL_OAUTH)
            {
                result = MailSend.MailSend.HasGmailOAuthAuthorized;
            }

            // CanExecuteChanged の更新を行う
            if (_PrevCanExecuteTestMailSendButton != result)
            {
                // Example: with GMAIL_OAUTH checked and no authorization, the result is false.
                // Once HasGmailOAuthAuthorized turns true, the next call sees false differ from
                // true, raises the event and records true. Later calls that return true raise
                // nothing.
                ShowTestMailLogWindowCommand.RaiseCanExecuteChanged();
                _PrevCanExecuteTestMailSendButton = result;
            }

            return result;
        }

        public void ShowTestMailLogWindow()
        {
            // SingleOrDefault expects at most one active window. With two active windows it throws
            // here, before the try block, so nothing is hidden.
            var mainWindow = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
            try
            {
                // Hiding comes first. Then the transition message keyed
                // ShowTestMailLogWindowCommand is raised with a fresh TestMailLogWindowVM for the
                // view to open.
                mainWindow.Hide();
                this.Messenger.Raise(new TransitionMessage(new TestMailLogWindowVM(), "ShowTestMailLogWindowCommand"));
            }
            finally
            {
                // Runs even if raising the message throws. ShowDialog reshows the hidden window
                // modally and does not return until that window is closed.
                mainWindow.ShowDialog();
            }
        }


        private ViewModelCommand _SigninWithGoogleCommand;

        public ViewModelCommand SigninWithGoogleCommand
        {
            get
            {
                if (_SigninWithGoogleCommand == null)
                {
                    // No CanExecute predicate is given, so signing in is always available,
                    // including while GMAIL_OAUTH is unauthorized.
                    _SigninWithGoogleCommand = new ViewModelCommand(SigninWithGoogle);
                }
                return _SigninWithGoogleCommand;
            }
        }

        public void SigninWithGoogle()
        {
            var mainWindow = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
            try
            {
                mainWindow.Hide();
                // Uses the same message key as the test-mail command, so the same view handler
                // opens the log window, here in GoogleReauthorize mode.
                this.Messenger.Raise(new TransitionMessage(new TestMailLogWindowVM(TestMailLogWindowVM.ExecTypeEnum.GoogleReauthorize), "ShowTestMailLogWindowCommand"));

                // OAuth 認証が終わった時点でコマンドの実行可否を更新する
                ShowTestMailLogWindowCommand.RaiseCanExecuteChanged();
            }
            finally
            {
                // As in ShowTestMailLogWindow, the hidden window comes back as a modal dialog
                // whether or not the sign-in step threw.
                mainWindow.ShowDialog();
            }
        }
        #endregion
    }
}
