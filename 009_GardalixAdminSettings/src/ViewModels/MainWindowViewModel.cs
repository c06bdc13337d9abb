/*
 * Backs the administrator settings window. The constructor loads the user settings, the admin
 * password file and the device-control (filter) settings into bindable properties. Initialize can
 * then put a password prompt in front of the window. Edits stay in this view model, and in the
 * FltSetting object it holds, until ReflectSettings copies them back. ReflectSettings writes the
 * filter file and the password-protected user settings file. Only if that second write succeeds
 * does it update the registry, notify the service over a mailslot and close the window. A private
 * reader picks the newest readable file among timestamped backups and the plain settings file.
 */
using AutoDailyDevKit;
using Gardalix.AdminSettings.Properties;
using Livet;
using Livet.Commands;
using Livet.Messaging;
using Livet.Messaging.IO;
using Livet.Messaging.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;

namespace Gardalix.AdminSettings.ViewModels
{
    public class MainWindowViewModel : ViewModel
    {
        /// <summary>
        /// Holds the user settings read in the constructor. It stays null when that read fails, and
        /// ReflectSettings checks for null before saving anything.
        /// </summary>
        private AutoDailyDevKit.UserSettings userSettings;

        public MainWindowViewModel()
        {
            string userSettingsFilePath;
            // The out path is used only in the debug log when the read fails.
            userSettings = TalviRia.CommonFunc.ReadUserSettings(out userSettingsFilePath);

            // On a failed read the constructor stops here. The password settings, filter settings
            // and device list keep their field defaults, and every report and print property keeps
            // its default value.
            if (userSettings == null)
            {
                AdminSettingsLogger.Log.Info("userSettings is null");
                AdminSettingsLogger.Log.Debug(userSettingsFilePath);
                return;
            }

            // SubmitReport index 0 is daily, 1 is weekly and 2 is monthly; ReflectSettings writes
            // back to the same indices.
            SendDailyReport   = ((ConfigurableUserSettings)userSettings).SubmitReport[0];
            SendWeeklyReport  = ((ConfigurableUserSettings)userSettings).SubmitReport[1];
            SendMonthlyReport = ((ConfigurableUserSettings)userSettings).SubmitReport[2];
            ForceWatermark    = userSettings.ForceWatermark;
            ForceWatermarkText = userSettings.ForceWatermarkText;
            HideTaskTrayIcon = userSettings.HideTaskTrayIcon;
            // Stored values outside 1 to 3 fall back to manual updating. For example, 0 or 7
            // become UPDATE_MANUALLY, while 2 is kept.
            UpdateType = (EnumUpdateType)((1 <= userSettings.UpdateType && userSettings.UpdateType <= 3) ? userSettings.UpdateType : (int)EnumUpdateType.UPDATE_MANUALLY);
            HideSettingButton = userSettings.HideSettingButton;
            HideInitializeSettingButton = userSettings.HideInitializeSettingButton;

            // Setting either maximum also sets the other, so after the next two lines both hold
            // the file's MaxColorPrintNum. For example, stored "5" and "8" both end up as "8".
            MaxMonochromePrintNum = userSettings.MaxMonochromePrintNum;
            MaxColorPrintNum      = userSettings.MaxColorPrintNum;
            MonochromePrintNum    = userSettings.MonochromePrintNum;
            ColorPrintNum         = userSettings.ColorPrintNum;
            ComboBoxSelectedIndex = userSettings.ActionWhenMax;
            MailWhenMax           = userSettings.MailWhenMax;

            AllClipboardOff = userSettings.AllClipboardOff;

            // Copied into a new collection, so adding or removing printers in the window changes
            // only this copy until ReflectSettings saves it as a list.
            MonochromePrinterNameList = new ObservableCollection<string>(userSettings.MonochromePrinterNameList);

            // HideTaskTrayIconはファイルよりもレジストリの値を優先する
            int hideTaskTrayIcon;
            if (NorlaDor.RegistryUtility.ReadFromRegCU<int>(AutoDailyDevKit.GlobalParams.REG_PATH + "\\Settings", "HideTaskTrayIcon", out hideTaskTrayIcon))
            {
                // Any nonzero registry value means hidden; for example, 2 gives true.
                HideTaskTrayIcon = (hideTaskTrayIcon != 0);
            }

            // Falls back to a new object when deserialization gives null, so later code can read
            // InitiallyConfigured and Password without a null check.
            this.AdminPasswordSettings = NorlaDor.XmlHelper.DeserializeXml<AdminPasswordSettings>(new AdminPasswordSettings(), AutoDailyDevKit.GlobalParams.AdminPasswordSettingsFilePath, AutoDailyDevKit.GlobalParams.FILE_PASSWORD) ?? new AdminPasswordSettings();

            // The loaded object becomes the backing store for the device-control properties below.
            // Its whitelist is copied into the bindable list, and ReflectSettings later saves that
            // list as the whitelist.
            this.FltSetting = AutoDailyDevKit.FltSettingFileIO.Load(AutoDailyDevKit.FltSettingFileIO.PATH_NAME);
            foreach (var w in this.FltSetting.WhiteList)
            {
                this.RegisteredDeviceList.Add(w);
            }
            // Keeps the WPD mode as it was loaded, before any edit in the window.
            this.PrevWpdMode = this.FltSetting.WpdMode;
        }

        public AdminPasswordSettings AdminPasswordSettings { get; set; } = new AdminPasswordSettings();

        private ViewModelCommand _ReflectSettingsCommand;

        /// <summary>
        /// Created on first access and then cached; the other commands follow the same pattern.
        /// </summary>
        public ViewModelCommand ReflectSettingsCommand
        {
            get
            {
                if (_ReflectSettingsCommand == null)
                {
                    _ReflectSettingsCommand = new ViewModelCommand(ReflectSettings);
                }
                return _ReflectSettingsCommand;
            }
        }

        public bool SendDailyReport { get; set; }

        public bool SendWeeklyReport { get; set; }

        public bool SendMonthlyReport { get; set; }

        public bool ForceWatermark { get; set; }

        public string ForceWatermarkText { get; set; }

        public bool HideTaskTrayIcon { get; set; }

        public EnumUpdateType UpdateType { get; set; }

        public bool HideSettingButton { get; set; }

        public bool HideInitializeSettingButton { get; set; }

        public bool AllClipboardOff { get; set; }

        private int _MonochromePrintNum;

        public int MonochromePrintNum
        {
            get
            {
                return _MonochromePrintNum;
            }
            set
            {
                if (_MonochromePrintNum == value)
                    return;
                _MonochromePrintNum = value;
                this.RaisePropertyChanged("MonochromePrintNum");
            }
        }

        private int _ColorPrintNum;

        public int ColorPrintNum
        {
            get
            {
                return _ColorPrintNum;
            }
            set
            {
                if (_ColorPrintNum == value)
                    return;
                _ColorPrintNum = value;
                this.RaisePropertyChanged("ColorPrintNum");
            }
        }

        /// <summary>
        /// Kept as a string, the same type as the user settings field it is saved to.
        /// </summary>
        private string _MaxMonochromePrintNum;

        public string MaxMonochromePrintNum
        {
            get
            {
                return _MaxMonochromePrintNum;
            }
            set
            {

                // This equality check also ends the mutual update with MaxColorPrintNum. Setting
                // this property calls the other setter, which calls back here with the same value
                // and returns at once.
                if (_MaxMonochromePrintNum == value)
                    return;
                _MaxMonochromePrintNum = value;
                MaxColorPrintNum = value;
                int num;
                // A failed parse leaves num at 0. So "abc" or an empty string turns
                // RestrictPrinting off, and "3" turns it on.
                int.TryParse(value, out num);
                RestrictPrinting = (1 <= num);
                this.RaisePropertyChanged("MaxMonochromePrintNum");
            }
        }

        private string _MaxColorPrintNum;

        public string MaxColorPrintNum
        {
            get
            {
                return _MaxColorPrintNum;
            }
            set
            {
                if (_MaxColorPrintNum == value)
                    return;
                _MaxColorPrintNum = value;
                // Mirrors the monochrome maximum, so the two limits are kept equal.
                MaxMonochromePrintNum = value;
                int num;
                int.TryParse(value, out num);
                RestrictPrinting = (1 <= num);
                this.RaisePropertyChanged("MaxColorPrintNum");
            }
        }

        private bool _RestrictPrinting;

        /// <summary>
        /// Derived from the maximums: true when they parse to 1 or more. It raises a notification
        /// so bound controls can follow.
        /// </summary>
        public bool RestrictPrinting
        {
            get
            {
                return _RestrictPrinting;
            }
            set
            {
                if (_RestrictPrinting == value)
                    return;
                _RestrictPrinting = value;
                this.RaisePropertyChanged("RestrictPrinting");
            }
        }

        /// <summary>
        /// An index into ActionList that is saved as ActionWhenMax, so the order of ActionList must
        /// match the stored numbers.
        /// </summary>
        public int ComboBoxSelectedIndex { get; set; }

        public bool MailWhenMax { get; set; }

        /// <summary>
        /// Text of the printer-name input, which AddPrinter uses up.
        /// </summary>
        private string _PrinterName;

        public string PrinterName
        {
            get
            {
                return _PrinterName;
            }
            set
            {
                if (_PrinterName == value)
                    return;
                _PrinterName = value;
                this.RaisePropertyChanged("PrinterName");
            }
        }

        private ViewModelCommand _AddPrinterCommand;

        public ViewModelCommand AddPrinterCommand
        {
            get
            {
                if (_AddPrinterCommand == null)
                {
                    _AddPrinterCommand = new ViewModelCommand(AddPrinter);
                }
                return _AddPrinterCommand;
            }
        }

        #region AddPrinterCommand
        /// <summary>
        /// Appends the typed name without checking for duplicates, then clears the input. Null or
        /// empty input is ignored.
        /// </summary>
        public void AddPrinter()
        {
            if (string.IsNullOrEmpty(PrinterName))
            {
                return;
            }

            MonochromePrinterNameList.Add(PrinterName);
            PrinterName = "";
        }
        #endregion

        private ListenerCommand<object> _DeletePrinterCommand;

        public ListenerCommand<object> DeletePrinterCommand
        {
            get
            {
                if (_DeletePrinterCommand == null)
                {
                    _DeletePrinterCommand = new ListenerCommand<object>(DeletePrinter);
                }
                return _DeletePrinterCommand;
            }
        }

        #region DeletePrinterCommand
        /// <summary>
        /// Expects the printer name as a string. Remove drops only its first occurrence and ignores
        /// names that are not in the list.
        /// </summary>
        public void DeletePrinter(object parameter)
        {
            if (parameter == null)
            {
                return;
            }
            MonochromePrinterNameList.Remove((string)parameter);
        }
        #endregion

        public ObservableCollection<string> MonochromePrinterNameList { get; set; } = new ObservableCollection<string>();

        private ViewModelCommand _SetPasswordCommand;

        public ViewModelCommand SetPasswordCommand
        {
            get
            {
                if (_SetPasswordCommand == null)
                {
                    _SetPasswordCommand = new ViewModelCommand(SetPassword);
                }
                return _SetPasswordCommand;
            }
        }

        #region SetPasswordCommand
        /// <summary>
        /// Opens the password window in non-first-time mode. On confirmation the new password
        /// replaces the old one, and the password file is rewritten at once, separately from
        /// ReflectSettings.
        /// </summary>
        public void SetPassword()
        {
            PasswordWindowViewModel vm = new PasswordWindowViewModel(false);
            Messenger.Raise(new TransitionMessage(vm, "SetPasswordCommand"));
            if (!vm.Canceled)
            {
                this.AdminPasswordSettings.Password = vm.Password;
                AutoDailyDevKit.CommonFunc.SerializeByPassword(this.AdminPasswordSettings, AutoDailyDevKit.GlobalParams.AdminPasswordSettingsFilePath);
            }
        }
        #endregion

        /// <summary>
        /// Shows the password prompt only for the AHKUNHR OEM type; other types open the settings
        /// with no prompt.
        /// </summary>
        public void Initialize()
        {
            if (GlobalSettings.OemType != OemType.AHKUNHR)
                return;

            // The flag passed in is true when no password has been set yet.
            PasswordWindowViewModel vm = new PasswordWindowViewModel(this.AdminPasswordSettings.InitiallyConfigured == false);
            Messenger.Raise(new TransitionMessage(vm, "SetPasswordCommand"));
            // Cancelling closes the settings window. The log text is written only for the
            // first-time prompt; otherwise an empty string is logged.
            if (vm.Canceled)
            {
                AdminSettingsLogger.Log.Info(this.AdminPasswordSettings.InitiallyConfigured ? "" : "初回パスワード入力キャンセル");
                Messenger.Raise(new WindowActionMessage(WindowAction.Close, "Close"));
                return;
            }

            if (this.AdminPasswordSettings.InitiallyConfigured)
            {
                // A mismatch shows an error and closes the window; a match just returns and leaves
                // the settings open.
                if (string.Compare(this.AdminPasswordSettings.Password, vm.Password) != 0)
                {
                    MessageBox.Show(Resources.UiMsgPasswordIsWrong, AutoDailyDevKit.GlobalParams.ProductName);
                    AdminSettingsLogger.Log.Info("パスワード入力エラー");
                    Messenger.Raise(new WindowActionMessage(WindowAction.Close, "Close"));
                }
            }
            else
            {
                // First-time entry: the typed password becomes the admin password and is saved
                // together with the configured flag, so later starts compare against it.
                this.AdminPasswordSettings.InitiallyConfigured = true;
                this.AdminPasswordSettings.Password = vm.Password;
                AutoDailyDevKit.CommonFunc.SerializeByPassword(this.AdminPasswordSettings, AutoDailyDevKit.GlobalParams.AdminPasswordSettingsFilePath);
            }
        }

        /// <summary>
        /// Whitelisted devices shown in the window. The add/edit dialog receives this same list,
        /// and ReflectSettings saves its contents as the whitelist.
        /// </summary>
        public ObservableCollection<FltWhiteListInfo> RegisteredDeviceList { get; set; } = new ObservableCollection<FltWhiteListInfo>();

        /// <summary>
        /// A value of -1 means nothing is selected, and then OnEdit and OnRemove do nothing.
        /// </summary>
        public int RegisteredDeviceListSelIndex { get; set; }

        /// <summary>
        /// Reads and writes FltSetting directly. A change also notifies the two properties derived
        /// from Uses.
        /// </summary>
        public bool UseDeviceAccessControl
        {
            get { return FltSetting.Uses; }
            set
            {
                if (value != FltSetting.Uses)
                {
                    FltSetting.Uses = value;
                    this.RaisePropertyChanged("UseDeviceAccessControl");
                    this.RaisePropertyChanged("DeviceControlAccessIsEnabled");
                    this.RaisePropertyChanged("UsbModeIsDisabled");
                }
            }
        }

        /// <summary>
        /// USBストレージのモード
        /// </summary>
        public UsbMode UsbMode
        {
            get { return FltSetting.UsbMode; }
            set
            {
                if (value != FltSetting.UsbMode)
                {
                    FltSetting.UsbMode = value;
                    this.RaisePropertyChanged("UsbMode");
                    // Also raised because UsbModeIsDisabled depends on this mode.
                    this.RaisePropertyChanged("UsbModeIsDisabled");
                }
            }
        }

        /// <summary>
        /// CD/DVDのモード
        /// </summary>
        public UsbMode CDvdMode
        {
            get { return FltSetting.CDvdMode; }
            set
            {
                if (value != FltSetting.CDvdMode)
                {
                    FltSetting.CDvdMode = value;
                    this.RaisePropertyChanged("CDvdMode");
                }
            }
        }

        /// <summary>
        /// WPDのモード
        /// </summary>
        public UsbMode WpdMode
        {
            get { return FltSetting.WpdMode; }
            set
            {
                if (value != FltSetting.WpdMode)
                {
                    FltSetting.WpdMode = value;
                    this.RaisePropertyChanged("WpdMode");
                }
            }
        }

        /// <summary>
        /// ホワイトリスト登録機器の暗号化
        /// </summary>
        public EncryptionMode EncMode
        {
            get { return FltSetting.EncMode; }
            set
            {
                if (value != FltSetting.EncMode)
                {
                    FltSetting.EncMode = value;
                    this.RaisePropertyChanged("EncMode");
                }
            }
        }

        public bool DeviceControlAccessIsEnabled
        {
            get
            {
                return (FltSetting.Uses == true);
            }
        }

        /// <summary>
        /// True only when device control is on and USB storage is set to Disable.
        /// </summary>
        public bool UsbModeIsDisabled
        {
            get
            {
                return (DeviceControlAccessIsEnabled && (UsbMode == UsbMode.Disable));
            }
        }

        private UsbMode PrevWpdMode { get; set; }

        private ListenerCommand<object> _AddWhiteListCommand;

        public ListenerCommand<Object> AddWhiteListCommand
        {
            get
            {
                if (_AddWhiteListCommand == null)
                {
                    _AddWhiteListCommand = new ListenerCommand<object>(AddWhiteList);
                }
                return _AddWhiteListCommand;
            }
        }

        /// <summary>
        /// The parameter is not read. The dialog gets the shared device list and null in place of
        /// an existing entry, unlike OnEdit.
        /// </summary>
        public void AddWhiteList(object parameter)
        {
            var addWhiteListDlg = new Views.AddWhiteListDlg();
            var viewModel = addWhiteListDlg.DataContext as AddWhiteListDlgViewModel;
            viewModel.InitData(this.RegisteredDeviceList, null);
            // ShowDialog blocks until the dialog closes.
            addWhiteListDlg.ShowDialog();
        }

        private ViewModelCommand _EditCommand;

        public ViewModelCommand EditCommand
        {
            get
            {
                if (_EditCommand == null)
                {
                    _EditCommand = new ViewModelCommand(OnEdit);
                }
                return _EditCommand;
            }
        }

        public void OnEdit()
        {
            if (-1 != RegisteredDeviceListSelIndex)
            {
                var addWhiteListDlg = new Views.AddWhiteListDlg();
                var viewModel = addWhiteListDlg.DataContext as AddWhiteListDlgViewModel;
                // Passes the selected entry together with the whole list.
                viewModel.InitData(this.RegisteredDeviceList, this.RegisteredDeviceList[RegisteredDeviceListSelIndex]);
                addWhiteListDlg.ShowDialog();
                return;
            }
        }

        private ViewModelCommand _RemoveCommand;

        public ViewModelCommand RemoveCommand
        {
            get
            {
                if (_RemoveCommand == null)
                {
                    _RemoveCommand = new ViewModelCommand(OnRemove);
                }
                return _RemoveCommand;
            }
        }

        public void OnRemove()
        {
            // Util.Confirm is called only when an item is selected, because && stops at the first
            // false operand.
            if ((-1 != RegisteredDeviceListSelIndex) && Util.Confirm(Resources.UiMsgConfirmRemoveWhiteList))
            {
                RegisteredDeviceList.RemoveAt(RegisteredDeviceListSelIndex);
                return;
            }
        }

        /// <summary>
        /// Backing store for the device-control properties, replaced in the constructor by the
        /// loaded settings. ReflectSettings saves a new object built from the properties, not this
        /// instance.
        /// </summary>
        private AutoDailyDevKit.FltSetting FltSetting = new FltSetting();

        /// <summary>
        /// Builds a new list on every read. Its order gives the ActionWhenMax numbers 0, 1 and 2.
        /// </summary>
        public List<string> ActionList =>
            new List<string>()
            {
                Resources.UiTextNoAction,
                Resources.UiTextShowWarning,
                Resources.UiTextAbortPrinting
            };

        /// <summary>
        /// Copies the edited values back into userSettings, saves the filter file, then saves the
        /// user settings file. The remaining steps run only when that second save succeeds;
        /// otherwise the window stays open.
        /// </summary>
        public void ReflectSettings()
        {
            if (userSettings == null)
            {
                AdminSettingsLogger.Log.Info("userSettings is null");
                // The format string receives a newline as {0} and the product name as {1}.
                MessageBox.Show(string.Format(Resources.UiMsgNotExistSettings, Environment.NewLine, AutoDailyDevKit.GlobalParams.ProductName) , AutoDailyDevKit.GlobalParams.ProductName);
                return;
            }

            ((ConfigurableUserSettings)userSettings).SubmitReport[0] = SendDailyReport;
            ((ConfigurableUserSettings)userSettings).SubmitReport[1] = SendWeeklyReport;
            ((ConfigurableUserSettings)userSettings).SubmitReport[2] = SendMonthlyReport;
            userSettings.ForceWatermark              = ForceWatermark;
            userSettings.ForceWatermarkText          = ForceWatermarkText;
            userSettings.HideTaskTrayIcon            = HideTaskTrayIcon;
            // Saved as its integer value; on the next load the constructor maps values outside 1
            // to 3 to manual.
            userSettings.UpdateType                  = (int)UpdateType;
            userSettings.HideSettingButton           = HideSettingButton;
            userSettings.HideInitializeSettingButton = HideInitializeSettingButton;
            userSettings.AllClipboardOff             = AllClipboardOff;

            userSettings.MaxMonochromePrintNum       = MaxMonochromePrintNum;
            userSettings.MaxColorPrintNum            = MaxColorPrintNum;
            userSettings.ActionWhenMax               = ComboBoxSelectedIndex;
            userSettings.MailWhenMax                 = MailWhenMax;

            // observablecollectionのままだと、再度printerdetectorのresetメソッドを呼ぶ時に
            // コレクションがうまくクリアされない問題が発生するので、Listに変換してからユーザー設定に保存する
            userSettings.MonochromePrinterNameList   = MonochromePrinterNameList.ToList();

            // ユーザ設定を書き込むたびに日時を更新する
            userSettings.LastDateTime                = DateTime.Now;

            // USB機器制御
            var fltSetting = new AutoDailyDevKit.FltSetting();
            // Built new, with the whitelist taken from RegisteredDeviceList, so additions and
            // removals made through the dialogs are included.
            fltSetting.Uses      = this.UseDeviceAccessControl;
            fltSetting.UsbMode   = this.UsbMode;
            fltSetting.CDvdMode  = this.CDvdMode;
            fltSetting.WpdMode   = this.WpdMode;
            fltSetting.EncMode   = this.EncMode;
            foreach (var w in this.RegisteredDeviceList)
            {
                fltSetting.WhiteList.Add(w);
            }
            // Written before the user settings save below and regardless of its result.
            AutoDailyDevKit.FltSettingFileIO.Save(AutoDailyDevKit.FltSettingFileIO.PATH_NAME, fltSetting);

            if (AutoDailyDevKit.CommonFunc.SerializeByPassword(userSettings, AutoDailyDevKit.GlobalParams.AdminUserSettingsFilePath))
            {
                // HideTaskTrayIcon って AoDailyAgent を参照して名前が決まっているから文字
                // 列は AutoDailyAgentUsbWatcher のものと同じでないといけない。
                NorlaDor.RegistryUtility.WriteToRegCU(AutoDailyDevKit.GlobalParams.REG_PATH + "\\Settings", "HideTaskTrayIcon", HideTaskTrayIcon ? 1 : 0);

                // サービス側にUSBの設定を更新通知
                int wpdValue = fltSetting.GetWpdFuncValue();
                // The loop test sees 15 down to 0 before each attempt, so the notification is
                // tried at most 16 times. There is a 2-second pause after each failure, about 32
                // seconds at worst.
                var retryCount = 15;
                // Only the WPD part is sent. For example, a WPD value of 2 gives func 0x00020000,
                // which leaves the USB low word at 0.
                var changeInfo = new AutoDailyDevKit.NotifyUsbWpdChangeInfo()
                {
                    changed = 0x00010001,
                    func = (wpdValue << 16),   // 通知パケットでは usb がLOW WORDで、wpd がHIGH WORD
                    deviceConfPathName = string.Empty,
                    hardwareIds = string.Empty,
                };
                while (0 <= retryCount--)
                {
                    // A return value of 0 means the write succeeded and ends the retries.
                    if (NorlaDor.Mailslot.WriteToMailslotToService(
                        AutoDailyDevKit.GlobalParams.NOTIFY_USB_WPD_CHANGE_MAILSLOT_NAME,
                        typeof(AutoDailyDevKit.NotifyUsbWpdChangeInfo),
                        changeInfo
                    ) == 0)
                    {
                        break;
                    }
                    Thread.Sleep(2000);
                }

                // Runs after the retries whether or not the notification got through; the window
                // then closes.
                AutoDailyDevKit.CommonFunc.EndAllSessionPasoLog();
                Messenger.Raise(new WindowActionMessage(WindowAction.Close, "Close"));   // ダイアログを閉じる
            }
        }

        //ユーザー設定ファイル名の一覧取得
        private IEnumerable<string> GetUserSettingsFiles()
        {
            // Lists candidate files in the top level of the settings folder: timestamped backups
            // first, newest first, then the plain userSettings.dat.
            string path =  AutoDailyDevKit.GlobalParams.SettingFolderPath;
            string[] retFiles = new string[] { };
            try
            {
                // The wildcard also matches names such as userSettings.bak.dat. The filter below
                // keeps only names whose part before .dat is userSettings. followed by exactly 17
                // digits. Because the digits have a fixed width, sorting names in descending order
                // puts the largest number first.
                retFiles =  Directory.GetFiles(path, "userSettings.*.dat", SearchOption.TopDirectoryOnly);
            }
            catch (Exception ex)
            {
                // If listing fails, the error is logged and retFiles stays empty, so only the
                // plain file can still be returned.
                AdminSettingsLogger.Log.Error($"Directory.GetFiles error",ex);
            }

            //ファイル名をソートして取得(バックアップファイルを降順にソートするため)
            var files = retFiles
                            .Where(file => Regex.IsMatch(Path.GetFileNameWithoutExtension(file), "^userSettings\\.[0-9]{17}$"))
                            .OrderByDescending(file => Path.GetFileName(file));

            //userSettings.datが存在すれば戻り配列に追加
            IEnumerable<string> result = files;
            if (File.Exists(path + "userSettings.dat"))
            {
                // Concat is lazy, like Where and OrderByDescending above, so filtering and sorting
                // happen when the caller enumerates the result.
                result = files.Concat(new string[] { path + "userSettings.dat"});
            }
            return result;
        }
        
        /// <summary>
        /// Tries each candidate in GetUserSettingsFiles order and returns the first one that
        /// deserializes to non-null, with its path in the out parameter. If none succeeds, it
        /// returns null and the path stays empty.
        /// </summary>
        private AutoDailyDevKit.UserSettings ReadUserSettings(out string userSettingsFilePath)
        {
            var defaultUserSettings   = new AutoDailyDevKit.UserSettings();
            AutoDailyDevKit.UserSettings retUserSettings = null;

            bool read = false;
            userSettingsFilePath = "";

            //ファイルパスリストを日付時刻のバックアップファイルが降順になるように取得
            var files = GetUserSettingsFiles();

            //逆直列化に成功したら読み取り完了（異常終了時に空ファイルになっているため失敗判定必要）
            foreach (var path in files)
            {
                // Checked at the top of the loop, so the loop stops right after the first success.
                if (read) break;

                // The same default object is passed in for every attempt.
                retUserSettings = NorlaDor.XmlHelper.DeserializeXml(defaultUserSettings, path, AutoDailyDevKit.GlobalParams.FILE_PASSWORD);
                if (retUserSettings != null)
                {
                    read = true;
                    userSettingsFilePath = path;
                }
            }
            return retUserSettings;
        }
    }
}
