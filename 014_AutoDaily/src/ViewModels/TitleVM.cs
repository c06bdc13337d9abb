using System.Collections.ObjectModel;
using Livet;

namespace AutoDaily.ViewModels
{
    /// <summary>
    /// 設定画面の件名設定 (日報・週報・月報の順)
    /// </summary>
    public class TitleVM : ViewModel
    {
        /// <summary>
        /// One TitleTemplateVM per report type, created together with this TitleVM.
        /// </summary>
        public ObservableCollection<object> Children { get; } = new ObservableCollection<object>
        {
            new TitleTemplateVM(EnumReportType.DAILY),
            new TitleTemplateVM(EnumReportType.WEEKLY),
            new TitleTemplateVM(EnumReportType.MONTHLY),
        };
    }
}
