/*
 * Dialog that collects a key. OK copies the text box into LicenseKey and sets DialogResult to
 * true, which closes the window and makes ShowDialog return true. Any other close leaves
 * LicenseKey empty.
 */
using System.Windows;
using System.Windows.Controls;
using System.IO.Compression;
using TalviRia;

namespace UninstallChecker
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        public emLicenseCheckType LicenseCheckType { get; set; }

        public enum emLicenseCheckType
        {
            Uninstall,
            StandAlone
        }

        public string LicenseKey { get; set; }

        public MainWindow()
        {         
            InitializeComponent();

            LicenseKey = "";
            LicenseCheckType = emLicenseCheckType.Uninstall;

            // 表示する画像やメッセージを動的に変更したいケースを想定
            this.Loaded += ( object sender, RoutedEventArgs e ) =>
            {
                // The check runs on Loaded, not in the constructor, so a LicenseCheckType set
                // after construction but before showing still changes the label.
                if( LicenseCheckType == emLicenseCheckType.StandAlone )
                    textBlock.Text = "License Key";
            };
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            LicenseKey = licenseKeyTextBox.Text;
            this.DialogResult = true;
        }
    }
}
