using AutoDailyDevKit;
using Livet;

namespace AutoDaily.ViewModels
{
    /// <summary>
    /// 設定画面のその他: レポートの送信と時刻、表示、履歴の自動削除
    /// </summary>
    public class OthersVM : ViewModel
    {
        private static UserSettings User
        {
            get { return GlobalSettings.User; }
        }

        /// <summary>
        /// 日報・週報・月報を送信するか (添字は EnumReportType)
        /// </summary>
        public bool[] SubmitReport
        {
            get { return User.SubmitReport; }
        }

        /// <summary>
        /// 指定時刻に送信する (false は日付が変わったら送信する)
        /// </summary>
        public bool SubmitAtSpecifiedTime
        {
            get { return User.SubmitTimeType == EnumSubmitTimeType.SPECIFIED_TIME; }
            set
            {
                User.SubmitTimeType = value ? EnumSubmitTimeType.SPECIFIED_TIME : EnumSubmitTimeType.OVER_DAY;
                RaisePropertyChanged("SubmitAtSpecifiedTime");
            }
        }

        public int SpecificHour
        {
            get { return User.SpecificHour; }
            set
            {
                User.SpecificHour = value;
                RaisePropertyChanged("SpecificHour");
            }
        }

        public int SpecificMinute
        {
            get { return User.SpecificMinute; }
            set
            {
                User.SpecificMinute = value;
                RaisePropertyChanged("SpecificMinute");
            }
        }

        public bool TimeSeriesDisplay
        {
            get { return User.TimeSeriesDisplay; }
            set
            {
                User.TimeSeriesDisplay = value;
                RaisePropertyChanged("TimeSeriesDisplay");
            }
        }

        public bool DeleteAutomaticallyDailyReport
        {
            get { return User.DeleteAutomaticallyDailyReport; }
            set
            {
                User.DeleteAutomaticallyDailyReport = value;
                RaisePropertyChanged("DeleteAutomaticallyDailyReport");
            }
        }

        public int ElapsedMonthIfDeleteAutomatically
        {
            get { return User.ElapsedMonthIfDeleteAutomatically; }
            set
            {
                User.ElapsedMonthIfDeleteAutomatically = value;
                RaisePropertyChanged("ElapsedMonthIfDeleteAutomatically");
            }
        }
    }
}
