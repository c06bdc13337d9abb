/*
 * Backs a dialog that adds a whitelist entry for a USB storage device, or edits an existing entry,
 * in a collection the caller owns. InitData must run first. It adopts the caller's collection and
 * the entry being edited, builds the pick list of connected devices not yet registered, and fills
 * the account checklist. Picking a device copies its entry text into the serial field. The add
 * command validates that field, writes the serial, comment and checked accounts into a new or the
 * edited entry, and closes the window through the messenger.
 */
using Livet;
using Livet.Messaging;
using Livet.Commands;
using Livet.Messaging.IO;
using Livet.EventListeners;
using Livet.Messaging.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Gardalix.AdminSettings.Models;
using Microsoft.Win32;
using NorlaDor;
using Gardalix.AdminSettings;
using Gardalix.AdminSettings.Properties;

using AutoDailyDevKit;

namespace Gardalix.AdminSettings.ViewModels
{
    class AddWhiteListDlgViewModel : ViewModel {
        /// <summary>
        /// InitData replaces this with the caller's collection, so entries added or reordered here
        /// appear in the caller's own list.
        /// </summary>
        public ObservableCollection<AutoDailyDevKit.FltWhiteListInfo> RegisteredDeviceList { get; set; } = new ObservableCollection<FltWhiteListInfo>();
        public ObservableCollection<string> DeviceEntries {
            get {
                return _deviceEntries;
            }
        }

        public string SelectedDeviceEntry { get; set; } = string.Empty;

        int _SelectedDeviceEntryIndex;
        /// <summary>
        /// -1 means nothing is selected; ReloadDeviceList resets to it before rebuilding the
        /// entries.
        /// </summary>
        public int SelectedDeviceEntryIndex {
            get {
                return _SelectedDeviceEntryIndex;
            }
            set {
                _SelectedDeviceEntryIndex = value;
                RaisePropertyChanged();
            }
        }
        public string Comment {
            get {
                return _Comment;
            }
            set {
                _Comment = value; 
                RaisePropertyChanged();
            }
        }
        public string SerialCode {
            get {
                return _SerialCode;
            }
            set {
                _SerialCode = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Null when adding. Otherwise it is the entry being edited, and its serial stays visible
        /// in the pick list even though it is already registered.
        /// </summary>
        public FltWhiteListInfo EditObject { get; set; }
        public CheckedListItem SelectedUser { get; set; }

        public ObservableCollection<CheckedListItem> UserList { get; set; } = new ObservableCollection<CheckedListItem>();

        ViewModelCommand _RefreshCommand;
        public ViewModelCommand RefreshCommand {
            get {
                if (_RefreshCommand == null) {
                    _RefreshCommand = new ViewModelCommand(OnRefresh);
                }
                return _RefreshCommand;
            }
        }

        public void OnRefresh() {
            ReloadDeviceList();
        }

        ViewModelCommand _AddCommand;
        public ViewModelCommand AddCommand {
            get {
                if (_AddCommand == null) {
                    _AddCommand = new ViewModelCommand(OnAdd);
                }
                return _AddCommand;
            }
        }

        public void OnAdd() {
            // A blank or whitespace-only serial is refused with an alert, and nothing is changed.
            if (string.IsNullOrEmpty(SerialCode.Trim())) {
                Util.Alert(Resources.UiMsgWriteSerialToAdd);
                return;
            }
            // A serial that was typed or altered, rather than taken unchanged from the picked
            // device, needs the user's confirmation.
            if (SerialCode != SelectedDeviceEntry && !Util.Confirm(Resources.UiMsgWhiteListProceed)) {
                return;
            }

            // The accounts left checked in the user list are granted on the entry.
            var alertMsgList = UserList.Where(user => user.IsChecked).ToList();

            var userName = Util.GetUserName();

            FltWhiteListInfo item = this.EditObject;
            // A new entry is appended to the shared collection before its fields are filled.
            if (this.EditObject == null) {
                item = new FltWhiteListInfo();
                RegisteredDeviceList.Add(item);
            }
            else {
                // update list order.
                int nIndex = RegisteredDeviceList.IndexOf(item);
                RegisteredDeviceList.Remove(item);
                RegisteredDeviceList.Insert(nIndex, item);
            }
            item.Serial = SerialCode;
            item.Comment = Comment;

            // An edited entry takes the checked accounts in place of its earlier ones.
            item.GrantedUsers.Clear();
            foreach(var user in alertMsgList) {
                item.GrantedUsers.Add(user.Item);
            }

            // Closing is the last step, so a refused or unconfirmed add leaves the dialog open.
            Messenger.Raise(new WindowActionMessage(WindowAction.Close, "Close"));
        }


        public ViewModelCommand _SelectedDeviceChangedCommand;
        public ViewModelCommand SelectedDeviceChangedCommand {
            get {
                if (_SelectedDeviceChangedCommand == null) {
                    _SelectedDeviceChangedCommand = new ViewModelCommand(DeviceChanged);
                }
                return _SelectedDeviceChangedCommand;
            }
        }

        ObservableCollection<string> _deviceEntries = new ObservableCollection<string>();
        string _Comment = string.Empty;
        string _SerialCode = string.Empty;


        public AddWhiteListDlgViewModel()
        {
        }

        /// <summary>
        /// The order matters: ReloadDeviceList filters on RegisteredDeviceList and EditObject, so
        /// both must be assigned before it runs.
        /// </summary>
        public void InitData(ObservableCollection<AutoDailyDevKit.FltWhiteListInfo> registeredDeviceList, AutoDailyDevKit.FltWhiteListInfo selObj) {

            RegisteredDeviceList = registeredDeviceList;
            EditObject = selObj;

            ReloadDeviceList();

            // With at least one device, the first entry is selected and its text becomes the
            // default serial.
            if (DeviceEntries.Count > 0) {
                SelectedDeviceEntryIndex = 0;
                SerialCode = SelectedDeviceEntry;
            }

            // Every local account starts checked, so all of them are granted unless the user
            // unchecks some.
            foreach (var user in Util.GetUserAccountNames()) {
                UserList.Add(new CheckedListItem { Item = user, IsChecked = true });
            }

            if (selObj != null) {
                // If the edited serial matches no current entry, the earlier selection stays, but
                // SerialCode and Comment still come from the edited entry.
                for(int i = 0; i < _deviceEntries.Count; ++i) {
                    if (_deviceEntries[i] == selObj.Serial) {
                        SelectedDeviceEntryIndex = i;
                        break;
                    }
                }
                SerialCode = selObj.Serial;
                Comment = selObj.Comment;
            }

        }

        private void ReloadDeviceList() {
            // A drive whose serial lookup throws is logged and keeps whatever SerialNumber the
            // enumeration gave it.
            var infos = UsbUtility.GetAllUsbDeviceInfos().ToList<UsbUtility.UsbDeviceInfo>();
            foreach(var info in infos) {
                try {
                    info.SerialNumber = Gardalix.AdminSettings.Util.GetUsbSerialNumber(info.DriveName[0]);
                }catch(Exception ex) {
                    AdminSettingsLogger.Log.Info(string.Format("GetUsbSerialNumber error {0} {1}", ex.Message, ex.StackTrace));
                }
            }

            _deviceEntries.Clear();
            // The selection is cleared along with the entries so it cannot point past the rebuilt
            // list.
            SelectedDeviceEntryIndex = -1;
            foreach (var info in infos) {

                if (Util.IsValidSerialNumber(info.SerialNumber)) {
                    // The placeholder "empty" becomes blank; for example, vendor "empty", product
                    // "Stick" and serial "A1" give "-Stick-A1".
                    var entry = string.Format("{0}-{1}-{2}",
                        (info.VendorName == "empty") ? "" : info.VendorName,
                        (info.ProductName == "empty") ? "" : info.ProductName,
                        info.SerialNumber);

                    bool hitFlag = false;

                    // check registered device list
                    if (RegisteredDeviceList.Where(item => item.Serial == entry).Count() == 0) {
                        hitFlag = true;
                    }
                    if (EditObject != null && EditObject.Serial == entry) {
                        hitFlag = true;
                    }

                    // if not existed, add to the list
                    if (hitFlag) {
                        _deviceEntries.Add(entry);
                    }

                }

            }
            RaisePropertyChanged("DeviceEntries");
        }

        /// <summary>
        /// Bound to selection changes; picking a device overwrites whatever was typed in the serial
        /// field.
        /// </summary>
        public void DeviceChanged() {
            SerialCode = SelectedDeviceEntry;
        }
    }
}
