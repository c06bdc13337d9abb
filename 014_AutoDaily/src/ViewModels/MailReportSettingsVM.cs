/*
 * Edits the destination addresses for one report type. ItemInfos starts filled from the user's
 * list for that type. AddMailCommand and DeleteMailCommand change ItemInfos and that settings list
 * together, so the shown entries and the settings stay in step.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using AutoDaily.Views;
using NorlaDor;
using System.Linq;
using AutoDailyDevKit;

namespace AutoDaily.ViewModels
{
    public class MailReportSettingsVM : NotifyPropertyChangedBase
    {
        private readonly EnumReportType reportType;

        public EnumSendType SendType { get; set; }
        private string mailAddress;
        public string MailAddress
        {
            get { return this.mailAddress; }
            set
            {
                this.mailAddress = value;
                this.NotifyPropertyChanged(nameof(this.MailAddress));
            }
        }

        public ICommand AddMailCommand { get; set; }
        public ICommand DeleteMailCommand { get; set; }

        public ObservableCollection<DestAddress> ItemInfos { get; set; }

        public MailReportSettingsVM(EnumReportType reportType)
        {
            this.reportType = reportType;
            this.SendType = EnumSendType.TO;
            this.MailAddress = "";
            this.ItemInfos = new ObservableCollection<DestAddress>();
            foreach(var mailAddress in GlobalSettings.User.DestAddressList[(int)reportType])
            {
                this.ItemInfos.Add(mailAddress);
            }

            AddMailCommand = new RelayCommand((arg) =>
            {
                if (!StringUtility.IsMailAddress(this.MailAddress))
                {
                    return;
                }
                if (this.ItemInfos.Any((i) => string.Compare(i.MailAddress, this.MailAddress, ignoreCase: true) == 0))
                {
                    return;
                }

                // New entries always start with Must set to false, so they can be deleted later.
                var newDestAddress = new DestAddress() { MailAddress = this.MailAddress, SendType = this.SendType, Must = false };
                this.ItemInfos.Add(newDestAddress);
                GlobalSettings.User.DestAddressList[(int)reportType].Add(newDestAddress);
                this.MailAddress = "";
            });

            DeleteMailCommand = new RelayCommand((arg) =>
            {
                // A null argument or an entry marked Must is ignored, so required addresses cannot
                // be removed here.
                if (arg != null)
                {
                    var item = (DestAddress)arg;
                    if (!item.Must)
                    {
                        this.ItemInfos.Remove(item);
                        GlobalSettings.User.DestAddressList[(int)reportType].Remove(item);
                    }
                }
            });
        }
    }
}
