/*
 * Collects the client's log files, event logs and a dump of its registry settings into a
 * password-protected zip. It then either posts the zip to the log server or moves it into a folder
 * the user chose. Execute names the archive and runs MainAction inside a ProcessingDialog, so the
 * work happens on a background thread; afterwards it shows any error or the success message.
 * MainAction calls FileCollect to build the zip and, when no folder was chosen, FileUpload to send
 * it through the shared Http client before deleting it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Linq;
using log4net;
using RecoveryTool.Utilities;
using RecoveryTool.Dialog;
using AutoDailyDevKit;
using Ionic.Zip;

namespace RecoveryTool.LogCollect
{
    class Process
    {
        private readonly ILog logger = LogManager.GetLogger(Constants.Log.recoveryLogger);

        // ログ収集をここに記載してください。
        // ログ収集対象のファイルのパスを記載してください。
        private List<string> CollectFiles = new List<string>()
        {
            Utilities.Path.EnvVarConversion(@"%LOCALAPPDATA%\Gardalix\PasoLog\Logs\FileGenLog.log"),
            Utilities.Path.EnvVarConversion(@"%LOCALAPPDATA%\Gardalix\PasoLog\Logs\InstallerHelper.log"),
            Utilities.Path.EnvVarConversion(@"%LOCALAPPDATA%\Gardalix\PasoLog\Logs\installReport.dat"),
            Utilities.Path.EnvVarConversion(@"%LOCALAPPDATA%\Gardalix\PasoLog\Logs\MailSendLog.log"),
            Utilities.Path.EnvVarConversion(@"%LOCALAPPDATA%\Gardalix\PasoLog\Logs\monitorApp.dat"),
            Utilities.Path.EnvVarConversion(@"%LOCALAPPDATA%\Gardalix\PasoLog\Logs\PseudoInstaller.log"),
            Utilities.Path.EnvVarConversion(@"%LOCALAPPDATA%\Gardalix\PasoLog\Logs\getPolicy.dat"),
            Utilities.Path.EnvVarConversion(@"%LOCALAPPDATA%\Gardalix\PasoLog\execCtrl.dat"),
            Utilities.Path.EnvVarConversion(@"%LOCALAPPDATA%\Gardalix\PasoLog\printCtrl.dat"),
            Utilities.Path.EnvVarConversion(@"%LOCALAPPDATA%\Gardalix\PasoLog\UserStorage.sqlite"),
            Utilities.Path.EnvVarConversion(@"%SystemRoot%\System32\winevt\Logs\Application.evtx"),
            Utilities.Path.EnvVarConversion(@"%SystemRoot%\System32\winevt\Logs\System.evtx"),
    };

        /// <summary>
        /// ログ収集のメイン処理
        /// </summary>
        /// <param name="outputFilePath">ログ収集output先パス</param>
        public void Execute(out string outputFilePath, string selectedFolder)
        {
            // One timestamp gives the file name Logs_<accountId>_<clientKey>_<yyyyMMddHHmmss>.zip
            // inside RecoveryFolderPath. It is formatted with the en-US culture, so digits and
            // calendar stay Gregorian whatever the machine's culture. A second run within the same
            // second produces the same name.
            DateTime today = DateTime.Now;
            // ファイルが存在する場合は上書きする
            outputFilePath = string.Format(@"{0}\Logs_{1}_{2}_{3}.zip", Constants.Application.RecoveryFolderPath(), Constants.Registry.AccountId(),
                Constants.Registry.ClientKey(), today.ToString("yyyyMMddHHmmss", new System.Globalization.CultureInfo("en-US")));
            // The dialog hands outputFilePath and selectedFolder back to MainAction as its two
            // string arguments.
            Action<string, string> action = MainAction;
            var progress = new ProcessingDialog("Processing...", action, outputFilePath, selectedFolder);
            // Blocks until the worker finishes and the dialog closes itself, so Error is final
            // here.
            progress.ShowDialog();
            if (progress.Error != null)
            {
                logger.Fatal(progress.Error.ToString());
                // A RecoveryToolException message is already user-facing text and is shown as is.
                // Any other exception gets the generic processing message, and its full details go
                // only to the log.
                if (progress.Error is RecoveryToolException)
                {
                    MessageBox.Show(progress.Error.Message, RecoveryTool.Properties.Resources.LogCollectTitle, System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    MessageBox.Show(RecoveryTool.Properties.Resources.LogCollectErrorProcess, RecoveryTool.Properties.Resources.LogCollectTitle, System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return;
            }
            // An empty selectedFolder means the archive was uploaded. Only the folder case
            // announces the file name; a successful upload shows no message here.
            if(!string.IsNullOrEmpty(selectedFolder))
                MessageBox.Show(string.Format(RecoveryTool.Properties.Resources.LogCollectOutputFile, System.IO.Path.GetFileName(outputFilePath)), RecoveryTool.Properties.Resources.LogCollectTitle, System.Windows.MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Runs on the dialog's worker thread; any exception propagates to the dialog's Error.
        /// </summary>
        private void MainAction(string outputFile, string selectedFolder)
        {
            try
            {
                // ログファイルをZIPにまとめる
                FileCollect(outputFile);
                // With no folder selected, the zip is uploaded and then deleted. The deletion
                // happens only after FileUpload returns, so a failed upload leaves the zip in the
                // recovery folder.
                if (string.IsNullOrEmpty(selectedFolder))
                {
                    // ログ収集をサーバーにアップロード
                    FileUpload(outputFile);
                    File.Delete(outputFile);
                }
                else
                {
                    // Refuses to overwrite a file of the same name in the chosen folder. File.Move
                    // would otherwise throw an IOException, so a readable message is raised
                    // instead.
                    if (File.Exists(System.IO.Path.Combine(selectedFolder, System.IO.Path.GetFileName(outputFile))))
                    {
                        throw new RecoveryToolException(Properties.Resources.LogCollectWarnFileMove);
                    }
                    File.Move(outputFile, System.IO.Path.Combine(selectedFolder, System.IO.Path.GetFileName(outputFile)));
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// ログファイル、レジストリからの情報をzipファイル化する。
        /// zipファイルのパスワードは Constants.cs に記載されいているものを引用する
        /// </summary>
        /// <param name="outputFile"></param>
        private void FileCollect(string outputFile)
        {
            // 出力物
            List<string> output = new List<string>();
            DateTime today = DateTime.Now;
            try
            {
                // レジストリ情報
                output.Add(Constants.Registry.localMachinePath);
                // The machine key is opened with nullCheck true, so a missing key aborts
                // collection. The current-user key below may be absent, and its section is then
                // left empty.
                using (Microsoft.Win32.RegistryKey key = Registry.SubkeyFromRegistryKey(RecoveryTool.Utilities.Registry.Subkey.LocalMachine, true))
                {
                    if (key != null)
                    {
                        foreach (string keyname in key.GetValueNames())
                        {
                            // Each value is written as name=value. Non-string data goes through
                            // ToString, so a binary value appears as its type name.
                            output.Add(string.Format("{0}={1}", keyname, key.GetValue(keyname, "")));
                        }
                    }
                }
                output.Add(Constants.Registry.currentUserPath);
                using (Microsoft.Win32.RegistryKey key = Registry.SubkeyFromRegistryKey(RecoveryTool.Utilities.Registry.Subkey.CurrentUser))
                {
                    if (key != null)
                    {
                        foreach (string keyname in key.GetValueNames())
                        {

                            output.Add(string.Format("{0}={1}", keyname, key.GetValue(keyname, "")));
                        }
                    }
                }
                // 作成したレジストリ情報テンポラリファイルのパスをCollectFilesに追加
                string tmpRegistryFile = string.Format(@"{0}\WorkSmart_Registry_{1}.txt", Constants.Application.RecoveryFolderPath(), today.ToString("yyyyMMdd", new System.Globalization.CultureInfo("en-US")));
                // The dump file name carries only the date, so runs on the same day overwrite it.
                // Adding it to CollectFiles lets the zip loop pick it up, and it is deleted once
                // the zip is saved.
                File.WriteAllLines(tmpRegistryFile, output.ToArray());
                CollectFiles.Add(tmpRegistryFile);

                // 収集対象ログファイルにパスワードをかけてzipにして出力する
                var di = new DirectoryInfo(Constants.Application.logFolderPath);
                // Picks up the main log and its rotated copies by name prefix. GetFiles throws if
                // the log folder does not exist.
                var files = di.GetFiles("Pasolog.log*");
                foreach (var file in files)
                {
                    CollectFiles.Add(file.FullName);
                }

                var di2 = new DirectoryInfo(Constants.Application.logFolderPath);
                // Service log files in the same folder are gathered with a second prefix.
                var files2 = di2.GetFiles("CALVETO.Service*");
                foreach (var file in files2)
                {
                    CollectFiles.Add(file.FullName);
                }

                // Removing an existing archive first makes Save write a zip holding only this
                // run's entries.
                if (File.Exists(outputFile))
                {
                    File.Delete(outputFile);
                }
                using (var zip = new ZipFile(outputFile))
                {
                    // The password is set before any AddFile, so it applies to every entry added
                    // afterwards.
                    zip.Password = Constants.File.zipPassword;
                    foreach (var filePath in CollectFiles)
                    {
                        // Listed paths that do not exist on this machine are silently skipped.
                        if (File.Exists(filePath))
                        {
                            // An empty directory-in-archive puts each file at the zip root.
                            zip.AddFile(filePath, "");
                        }
                    }
                    // The directory named by FltSettingFileIO.DATA_DIR is added whole, under its
                    // own folder inside the archive.
                    zip.AddDirectory(FltSettingFileIO.DATA_DIR, "CALVETO.DevCtl");
                    zip.Save();
                }

                File.Delete(tmpRegistryFile);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// サーバーにファイルをアップロードする
        /// </summary>
        private int FileUpload(string uploadFile)
        {
            try
            {
                // The same timestamp feeds both the auth key hash and the dateTime field, so the
                // two always agree.
                DateTime today = DateTime.Now;
                // リクエストデータを用意
                using (var formData = new MultipartFormDataContent())
                using (var authKey = new StringContent(Authentication.GetAuthKey(today, Constants.Registry.AccountId())))
                using (var accountId = new StringContent(Constants.Registry.AccountId()))
                using (var clientKey = new StringContent(Constants.Registry.ClientKey()))
                using (var dateTime = new StringContent(today.ToString("yyyyMMddHHmmss", new System.Globalization.CultureInfo("en-US"))))
                using (var content = new StreamContent(File.OpenRead(uploadFile)))
                {
                    // The file part is named upfile and carries the zip's file name. The four text
                    // parts follow under the names from Constants.Application.
                    content.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "upfile", FileName = System.IO.Path.GetFileName(uploadFile) };
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/zip");
                    formData.Add(content);
                    formData.Add(authKey, Constants.Application.uploadParamAuthKey);
                    formData.Add(accountId, Constants.Application.uploadParamAccountId);
                    formData.Add(clientKey, Constants.Application.uploadParamClientKey);
                    formData.Add(dateTime, Constants.Application.uploadParamDateTime);
                    Uri uri = new Uri(Constants.Application.LogCollectUploadUrl());
                    // .Result blocks this worker thread until the response arrives; failures
                    // surface wrapped in an AggregateException.
                    using (HttpResponseMessage response = Http.Client.PostAsync(uri, formData).Result)
                    {
                        // Only 200 counts as success. Because Http disables automatic redirects, a
                        // 3xx reply also ends up here.
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            logger.Error(string.Format("File upload process is complete. http response status [{0}]", (int)response.StatusCode));
                            throw new RecoveryToolException(String.Format(Properties.Resources.LogCollectErrorUpload, (int)response.StatusCode));
                        }
                    }
                }// End of using
            }
            catch (Exception ex)
            {
                // Walks the inner-exception chain, because a socket failure sits several levels
                // below the AggregateException. The first SocketException found becomes a network
                // error message carrying its error code. Anything else is rethrown unchanged.
                Exception inner = ex.InnerException;
                while(inner != null)
                {
                    if (inner is System.Net.Sockets.SocketException)
                    {
                        throw new RecoveryToolException(String.Format(Properties.Resources.LogCollectErrorNetwork, ((System.Net.Sockets.SocketException)inner).ErrorCode));
                    }
                    inner = inner.InnerException;
                }
                throw;
            }
            // Callers in this class ignore the return value; failure is signalled only by
            // exceptions.
            return 0;
        }

    }// End of Process

}
