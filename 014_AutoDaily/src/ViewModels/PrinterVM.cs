using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using AutoDailyDevKit;
using Livet;
using NorlaDor;

namespace AutoDaily.ViewModels
{
    /// <summary>
    /// 設定画面のプリンタ設定: 透かし印刷と、印刷ログから除く文書のキーワードとプリンタ
    /// </summary>
    public class PrinterVM : ViewModel
    {
        /// <summary>
        /// Read on each access, so these properties follow whatever GlobalSettings.User holds now;
        /// the two StringListVM below keep the lists they were given when this view model was
        /// built.
        /// </summary>
        private static UserSettings User
        {
            get { return GlobalSettings.User; }
        }

        public bool DoWatermarkPrint
        {
            get { return User.DoWatermarkPrint; }
            set
            {
                User.DoWatermarkPrint = value;
                RaisePropertyChanged("DoWatermarkPrint");
            }
        }

        /// <summary>
        /// 透かしの指定 (WatermarkPrintInfoList の先頭)
        /// </summary>
        public WatermarkPrintInfo Watermark
        {
            // Only the first entry is edited here; First() throws InvalidOperationException if the
            // list is empty.
            get { return User.WatermarkPrintInfoList.First(); }
        }

        /// <summary>
        /// Watermark.PrintPosition の順
        /// </summary>
        public List<string> PrintPositionList
        {
            get
            {
                // A new list on each get. Each text's index is the value stored in
                // Watermark.PrintPosition, so reordering changes what saved settings mean.
                return new List<string>
                {
                    Properties.Resources.UiTextUpperLeft, Properties.Resources.UiTextUpperCenter, Properties.Resources.UiTextUpperRight,
                    Properties.Resources.UiTextLowerLeft, Properties.Resources.UiTextLowerCenter, Properties.Resources.UiTextLowerRight,
                };
            }
        }

        /// <summary>
        /// Watermark.FontColor の順
        /// </summary>
        public List<string> FontColorList
        {
            get
            {
                // Each text's index is the value stored in Watermark.FontColor; keep this order.
                return new List<string>
                {
                    Properties.Resources.UiTextBlack, Properties.Resources.UiTextGray, Properties.Resources.UiTextRed,
                    Properties.Resources.UiTextBlue, Properties.Resources.UiTextGreen, Properties.Resources.UiTextWhite,
                };
            }
        }

        /// <summary>
        /// These are the user settings' own lists; StringListVM adds to and removes from them
        /// directly.
        /// </summary>
        public StringListVM ExcludedKeywords { get; } = new StringListVM(User.KeywordExclusionList);
        public StringListVM ExcludedPrinters { get; } = new StringListVM(User.PrinterExclusionList);
    }

    /// <summary>
    /// 文字列の一覧 (ユーザ設定の List) への追加と削除
    /// </summary>
    public class StringListVM : ViewModel
    {
        private string input = "";
        public string Input
        {
            get { return input; }
            set
            {
                input = value;
                RaisePropertyChanged("Input");
            }
        }

        public ObservableCollection<string> Items { get; }
        public ICommand AddCommand { get; }
        public ICommand DeleteCommand { get; }

        public StringListVM(List<string> list)
        {
            // Items starts as a copy of list; both commands change list and Items together so they
            // stay equal.
            Items = new ObservableCollection<string>(list);
            AddCommand = new RelayCommand(arg =>
            {
                // Blank input and exact duplicates (case-sensitive) are ignored, and Input keeps
                // its text so the user can correct it.
                var item = Input.Trim();
                if (item.Length == 0 || list.Contains(item))
                {
                    return;
                }
                list.Add(item);
                Items.Add(item);
                Input = "";
            });
            DeleteCommand = new RelayCommand(arg =>
            {
                // Remove drops only the first match; AddCommand never lets a duplicate in.
                var item = (string)arg;
                list.Remove(item);
                Items.Remove(item);
            });
        }
    }
}
