/*
 * Lists the connected USB devices that report a non-blank serial number in a combo box, and copies
 * the selected device's Key to the clipboard. The constructor logs startup and chooses the window
 * icon from the registry's OEM type. It then loads the list, and the refresh button reloads it.
 * ReloadDeviceList gets each serial number from usblib using the device's drive letter, filters
 * the devices, and replaces the combo box's ItemsSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using NorlaDor;


namespace SerialViewer
{
    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            SerialViewerLogger.Log.Info("SerialViewer起動");

            // OEMタイプによるアイコンの切り替え
            var oemType = AutoDailyDevKit.CommonFunc.ReadFromReg<AutoDailyDevKit.OemType>("OemType");
            // For any OemType other than THxGIGA the window icon becomes the calendar image.
            // Otherwise the icon from the XAML stays.
            if (oemType != AutoDailyDevKit.OemType.THxGIGA)
            {
                // るくれっと以外ならばカレンダーアイコン
                this.Icon = new BitmapImage(new Uri("pack://application:,,,/Images/Calendar_16x16.png"));
            }
            
            ReloadDeviceList();
        }

        /// <summary>
        /// btnCopyイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCopy_Click(object sender, RoutedEventArgs e)
        {
            SerialViewerLogger.Log.Info("コピーボタンクリック");
            try
            {
                // With nothing selected, the "as" cast yields null and nothing is copied.
                DeviceInfo deviceInfo = cmbDeviceList.SelectedItem as DeviceInfo;
                if (deviceInfo != null)
                {
                    Clipboard.SetText(deviceInfo.Key);
                }
            }
            catch (Exception ex)
            {
                // A clipboard failure is only logged; the user sees no message.
                SerialViewerLogger.Log.Error("BtnCopy_Click error", ex);
            }
        }

        /// <summary>
        /// btnRefreshイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            SerialViewerLogger.Log.Info("更新ボタンクリック");
            ReloadDeviceList();
        }

        private void ReloadDeviceList()
        {
            var deviceInfos = NorlaDor.UsbUtility.GetAllUsbDeviceInfos().ToList();
            var displayList = new List<DeviceInfo>();

            foreach (var deviceInfo in deviceInfos)
            {
                try
                {
                    // A null or empty DriveName throws here. The error is logged, that device
                    // keeps whatever SerialNumber it had, and the loop moves on, so one bad device
                    // does not stop the reload.
                    deviceInfo.SerialNumber = Util.GetUsbSerialNumber(deviceInfo.DriveName[0]);
                }
                catch (Exception ex)
                {
                    SerialViewerLogger.Log.Error("ReloadDeviceList error", ex);
                }
            }

            foreach (var device in deviceInfos)
            {
                if (Util.IsValidSerialNumber(device.SerialNumber))
                {
                    // The displayed copy carries only vendor, product and serial, not DriveName,
                    // so its ToString is the bare Key. A vendor or product of "empty" becomes an
                    // empty string, so a device with both fields "empty" and serial 123 shows as
                    // "--123".
                    var d = new DeviceInfo()
                    {
                        VendorName = device.VendorName == "empty" ? "" : device.VendorName,     // emptyはnull扱いにしたい
                        ProductName = device.ProductName == "empty" ? "" : device.ProductName,  // emptyはnull扱いにしたい
                        SerialNumber = device.SerialNumber
                    };
                    displayList.Add(d);
                }
            }

            // リストに追加
            cmbDeviceList.ItemsSource = displayList;

            // When no device passes the filter, no index is set, and the copy button then finds no
            // selected DeviceInfo.
            if (displayList.Count > 0)
            {
                cmbDeviceList.SelectedIndex = 0;
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SerialViewerLogger.Log.Info("SerialViewer終了");
        }
    }
}
