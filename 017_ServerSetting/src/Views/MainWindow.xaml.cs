/*
 * Code-behind for the main window. It chooses the window icon from the OEM type stored in the
 * registry, dims a text box while it is empty, and clears the second proxy checkbox when the
 * automatic proxy handler runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorlaDor;

namespace ServerSetting.Views
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // The default icon is replaced for every OEM type except MELSANEX.
            if (AutoDailyDevKit.CommonFunc.ReadFromReg<AutoDailyDevKit.OemType>("OemType") != AutoDailyDevKit.OemType.MELSANEX)
            {
                System.Windows.Media.Imaging.BitmapImage img = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/Calendar_16x16.png"));
                this.Icon = (System.Windows.Media.ImageSource)(img);
            }
        }
        #endregion
        /// <summary>
        /// Gives a text box a faded look while it is empty (opacity 0.5) and full opacity once it
        /// has text.
        /// </summary>
        private void textBlock_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The cast assumes the handler is attached only to TextBox controls; any other sender
            // throws InvalidCastException.
            TextBox txtChange = (TextBox)sender;
            if (txtChange.Text == "")
            {
                txtChange.Opacity = 0.5f;
            }
            else
            {
                txtChange.Opacity = 1.0f;
            }
        }

        /// <summary>
        /// Unchecks proxyCheckBox2 every time this handler fires, whatever the sender or event
        /// data.
        /// </summary>
        private void Proxy_AutoSetting(object sender, EventArgs e)
        {
            proxyCheckBox2.IsChecked = false;
        }
    }
}
