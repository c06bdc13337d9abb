/*
 * Gathers the settings page models and saves the edited user settings. The constructor adds the
 * mail, title, printer and other page models only outside the designer. ConfirmSettings writes the
 * settings under the shared lock, backs up the written file when not cooperating with a server,
 * and stamps LastDateTime. It then regenerates the print control data and stores a
 * password-protected XML snapshot of the configurable settings in the temp folder.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Globalization;
using TalviRia;
using System.IO;
using AutoDailyDevKit;
using NorlaDor;

namespace AutoDaily.ViewModels
{
    public class SettingsWindowVM
    {
        private ObservableCollection<object> children;
        public ObservableCollection<object> Children { get { return this.children; } }
        public ICommand ConfirmSettings { get; set; }

        public SettingsWindowVM()
        {
            this.children = new ObservableCollection<object>();
            // The default value of IsInDesignModeProperty is true only in a visual designer, so
            // there the list stays empty and no page models are created.
            if (!(bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                this.children.Add(new MailVM());
                this.children.Add(new TitleVM());
                this.children.Add(new PrinterVM());
                this.children.Add(new OthersVM());
            }

            ConfirmSettings = new RelayCommand((arg) =>
            {
                // ユーザ設定を保存
                lock (TalviRia.GlobalParams.UserSettingsLockObj)
                {
                    string nextUsFilePath;
                    // WriteUserSettings returns the path it wrote to, and both the log line and
                    // the backup copy use that path.
                    TalviRia.CommonFunc.WriteUserSettings(GlobalSettings.User, out nextUsFilePath);
                    AutoDailyLogger.Log.Info($"*** UserSetting Saved *** UserSettingPath:{nextUsFilePath}");

                    // ユーザ設定変更の記録
                    if (GlobalSettings.CooperateWithServer == false)
                    {
                        try
                        {
                            var backUserSettingsPath = System.IO.Path.Combine(AutoDailyDevKit.GlobalParams.SettingFolderPath, "userSettings.bak");

                            // The copy overwrites any file at the target path; any failure is
                            // logged at Info level and does not stop the save.
                            File.Copy(nextUsFilePath, Utility.GetNumberingPath(backUserSettingsPath), true);
                        }
                        catch (Exception ex)
                        {
                            AutoDailyLogger.Log.Info(ex.Message);
                        }
                    }

                    AutoDaily.GlobalSettings.User.LastDateTime = DateTime.Now;
                    // The en-US culture fixes the format of the logged time whatever the machine's
                    // culture is.
                    AutoDailyLogger.Log.Info($"LastDateTime:{AutoDaily.GlobalSettings.User.LastDateTime.ToString(AutoDailyDevKit.GlobalParams.DATE_TIME_FORMAT, new CultureInfo("en-US"))}");
                }
                CommonFunc.MakePrintCtrlDat();

                // XMLシリアライズ可能なConfigurableUserSettings
                var configurableUserSettings = GlobalSettings.User.CreateConfigurableUserSettings();

                // 設定保持用ConfigurableUserSettings更新
                XmlHelper.SerializeXml<ConfigurableUserSettings>(configurableUserSettings,
                    Path.Combine(AutoDailyDevKit.GlobalParams.TempPath, "beforeConfigurableUserSettings.dat"),
                    AutoDailyDevKit.GlobalParams.FILE_PASSWORD);
            });
        }
    }
}
