/*
 * Edits the title template of one report type and keeps it written through to the user settings
 * array, indexed by the report type's integer value. The setter stores only real changes and then
 * raises the change notification. The menu command appends a space and a dictionary entry, passing
 * through the same setter.
 */
using Livet;
using Livet.Commands;
using Livet.Messaging;
using Livet.Messaging.Windows;
using System.Windows.Input;
using AutoDailyDevKit;
using NorlaDor;


namespace AutoDaily.ViewModels
{
    public class TitleTemplateVM : ViewModel
    {
        private readonly EnumReportType reportType;
        public ICommand MenuItemCommand { get; set; }

        #region TitleTemplate変更通知プロパティ
        private string _TitleTemplate;

        public string TitleTemplate
        {
            get
            { return _TitleTemplate; }
            set
            { 
                // An unchanged value skips both the settings write and the notification.
                if (_TitleTemplate == value)
                    return;
                _TitleTemplate = value;
                ((ConfigurableUserSettings)GlobalSettings.User).TitleTemplate[(int)reportType] = value;
                RaisePropertyChanged("TitleTemplate");
            }
        }
        #endregion

        public TitleTemplateVM(EnumReportType reportType)
        {
            this.reportType = reportType;
            MenuItemCommand = new RelayCommand(OnMenuItemCommand);
            // Goes through the setter, so the value read from settings is written straight back to
            // the same slot.
            TitleTemplate = ((ConfigurableUserSettings)GlobalSettings.User).TitleTemplate[(int)reportType];
        }

        private void OnMenuItemCommand(object arg)
        {
            // The command argument must be a MenuItemCommandType, or this cast throws.
            var commandType = (MenuItemCommandType)arg;

            // With an empty template, the result is a single space followed by the entry.
            TitleTemplate = TitleTemplate + " " + GlobalParams.TitleTemplateDictionary[commandType];
        }
    }
}
