/*
 * Backs a password prompt that closes with Canceled cleared only once the typed password matches
 * the complexity pattern. Each change to Password re-runs the pattern and updates ValidPassword,
 * so a bound view can show validity as the user types. OK checks the same pattern again before it
 * closes the window through the messenger. When the window is opened for the first time, the
 * constructor uses the initial-password prompt as the title.
 */
using Livet;
using Livet.Commands;
using Livet.Messaging;
using Livet.Messaging.IO;
using Livet.EventListeners;
using Livet.Messaging.Windows;
using System.Windows;
using System.Text.RegularExpressions;
using Gardalix.AdminSettings.Properties;

namespace Gardalix.AdminSettings.ViewModels {
    public class PasswordWindowViewModel : ViewModel {
        string _Title;
        public string Title {
            get {
                return _Title;
            }
            set {
                if (_Title == value) {
                    return;
                }
                _Title = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The pattern needs at least one digit, one letter and one of the listed symbols, and at
        /// least eight characters. Every character must be a word character or one of those
        /// symbols.
        /// </summary>
        readonly string PASSWORD_PATTERN = @"^(?=.*[0-9])(?=.*[A-Za-z])(?=.*[!\x22\#$%&@'()*+,-./_])[\w!\x22\#$%&@'()*+,-./]{8,}$";
        string _Password;
        public string Password {
            get {
                return _Password;
            }
            set {
                if (_Password == value) {
                    return;
                }
                _Password = value;
                ValidPassword = Regex.IsMatch(value, PASSWORD_PATTERN, RegexOptions.Singleline);
                RaisePropertyChanged();
            }
        }

        bool _FirstTime;
        public bool FirstTime {
            get {
                return _FirstTime;
            }
            set {
                if (_FirstTime == value) {
                    return;
                }
                _FirstTime = value;
                RaisePropertyChanged();
            }
        }

        bool _ValidPassword; 
        public bool ValidPassword {
            get {
                return _ValidPassword;
            }
            set {
                if (_ValidPassword == value) {
                    return;
                }
                _ValidPassword = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Stays true unless OK accepts the password, so closing the window any other way reads as
        /// canceled.
        /// </summary>
        public bool Canceled { get; set; } = true;

        #region OKCommand


        ViewModelCommand _OKCommand;

        public ViewModelCommand OKCommand {
            get {
                if (_OKCommand == null) {
                    _OKCommand = new ViewModelCommand(OK);
                }
                return _OKCommand;
            }
        }

        public void OK() {
            // A failing password leaves the window open without showing any message.
            if (!Regex.IsMatch(Password, PASSWORD_PATTERN, RegexOptions.Singleline) ) {
                return;
            }

            Canceled = false;
            Messenger.Raise(new WindowActionMessage("Close"));
        }
        #endregion

        public PasswordWindowViewModel(bool firstTime = false) {

            Title = firstTime ? Resources.UiMsgInputInitialPassword : "";
            // Assigning the empty string runs the setter, which marks the password as invalid
            // before any view binds to it.
            Password = "";
            FirstTime = firstTime;
            ValidPassword = false;
        }

        public void Initialize() {

        }
    }
}
