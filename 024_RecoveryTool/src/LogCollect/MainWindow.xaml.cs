/*
 * Code-behind for the log collection window. The agree toggle enables or disables the execute
 * button, and the folder button fills in the target path. Execute checks that path when saving to
 * a folder is chosen, hands it to Process.Execute, and then closes the window.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Dynamic;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Windows;

using Ionic.Zip;
using System.Windows.Forms;

namespace RecoveryTool.LogCollect
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void SelectSaveFolder(object sender, RoutedEventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog { Description = Properties.Resources.LogCollectFolderSelectionTitle })
            {
                // Cancelling the dialog keeps whatever path was shown before.
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;

                this.SelectedFolder.Text = dialog.SelectedPath;
            }
        }

        private void Agree(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, so comparing it with true treats a null or indeterminate
            // state as not agreed.
            if (true == this.AgreeToggle.IsChecked)
            {
                this.ExecuteButton.IsEnabled = true;
            }
            else
            {
                this.ExecuteButton.IsEnabled = false;
            }
        }

        private void Execute(object sender, RoutedEventArgs e)
        {
            string selectedFolder = null;
            string resultPath;

            // A folder is required only for the specified-folder option. Otherwise selectedFolder
            // stays null when it is passed on.
            if (this.SpecifiedSave.IsChecked == true)
            {
                selectedFolder = this.SelectedFolder.Text;
                if (string.IsNullOrEmpty(selectedFolder))
                {
                    System.Windows.MessageBox.Show(Properties.Resources.LogCollectWarnSelectFolder, Properties.Resources.LogCollectTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            Process process = new Process();
            process.Execute(out resultPath, selectedFolder);
            // The window closes after Process.Execute returns; resultPath is not read here.
            this.Close();
        }
    }
}
