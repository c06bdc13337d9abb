using Livet;
using Livet.Commands;
using Livet.Messaging;
using Livet.Messaging.IO;
using Livet.EventListeners;
using Livet.Messaging.Windows;
using System.Windows;
using System.Text.RegularExpressions;
using Gardalix.AdminSettings.Properties;

using AutoDailyDevKit;

namespace Gardalix.AdminSettings.ViewModels {
    /// <summary>
    /// View model for entering a device hardware ID; Canceled stays true unless OK accepts the
    /// input.
    /// </summary>
    public class DeviceRegisterWindowViewModel : ViewModel {
        string _HardwareId;
        public string HardwareId {
            get {
                return _HardwareId;
            }
            set {
                if (_HardwareId == value) {
                    return;
                }
                _HardwareId = value;
                RaisePropertyChanged();
            }
        }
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
            // Only USB storage IDs are accepted: "USBSTOR\" followed by Disk or SFLOPPY, then at
            // least one character that is not '&', for example "USBSTOR\DiskVendor&Prod". Case is
            // ignored, and an ID never typed (null) is checked as empty.
            if (!Regex.IsMatch(HardwareId ?? string.Empty, @"^USBSTOR\\(Disk|SFLOPPY)[^&]+", RegexOptions.Singleline | RegexOptions.IgnoreCase)) {
                MessageBox.Show(Resources.UiMsgHardwareSetting, AutoDailyDevKit.GlobalParams.ProductName);
                return;
            }

            Canceled = false;
            // The window closes only after validation passes, so callers can rely on Canceled
            // being false only for a matching ID.
            Messenger.Raise(new WindowActionMessage("Close"));
        }
        #endregion

        public void Initialize() {

        }
    }
}
