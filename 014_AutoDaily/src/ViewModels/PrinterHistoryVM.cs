/*
 * Backs the print-history screen by loading print records from MonitorImporter into the ItemInfos
 * list and recomputing page totals and history-file size after each load. The list is filled when
 * the screen is selected, by a keyword search or by a date-range search, and each load is capped
 * at MAX_LIST_NUM records. Records are copied into ItemInfo objects through dynamic, so later
 * reads such as the CSV export and the totals resolve fields at run time. Deleting all history
 * clears the list, removes the storage file and recomputes the totals, which then come out at
 * zero.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Globalization;
using ADMonitorImporter;
using Livet;
using Livet.Commands;
using Livet.Messaging;
using Livet.Messaging.IO;
using NorlaDor;
using AutoDailyDevKit;
using TalviRia;

namespace AutoDaily.ViewModels
{
    /// <summary>
    /// 印刷履歴画面用のViewModel
    /// </summary>
    public class PrinterHistoryVM : ViewModel
    {
        /// <summary>
        /// 一覧表示に表示する最大件数
        /// </summary>
        private readonly int MAX_LIST_NUM = 10000;

        /// <summary>
        /// Wires both search commands, sets the search range to today and starts with an empty
        /// list. The totals stay at their defaults until a load runs CheckInfo.
        /// </summary>
        public PrinterHistoryVM()
        {
            this.KeyWordSearch = new RelayCommand(this.OnKeyWordSearch);
            this.PeriodSearch = new RelayCommand(this.OnPeriodSearch);
            // Only the date part is kept, and the period search reads From.Date and To.Date again
            // anyway.
            this.From = DateTime.Now.Date;
            this.To = DateTime.Now.Date;
            this.ItemInfos = new ObservableCollection<ItemInfo>();

            // Goes through the setter so the view is notified even before any history is read.
            FileSize = 0;
        }

        /// <summary>
        /// キーワード検索した結果を表示する
        /// </summary>
        public ICommand KeyWordSearch { get; set; }

        /// <summary>
        /// 検索期間の開始日
        /// </summary>
        public DateTime From { get; set; }

        /// <summary>
        /// 検索期間の終了日
        /// </summary>
        public DateTime To { get; set; }

        /// <summary>
        /// 期間検索した結果を表示する
        /// </summary>
        public ICommand PeriodSearch { get; set; }

        /// <summary>
        /// 検索した各種ログ
        /// </summary>
        public ObservableCollection<ItemInfo> ItemInfos { get; set; }

        /// <summary>
        /// 初期表示するパスを返却
        /// </summary>
        public string InitialDirectory
        {
            get
            {
                // The trailing backslash lets the save dialog treat the value as a folder rather
                // than a file name.
                return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + @"\";
            }
        }

        /// <summary>
        /// csv保存コマンド
        /// </summary>
        private ListenerCommand<SavingFileSelectionMessage> _CsvExportCommand;

        /// <summary>
        /// csv保存用コマンドを取得
        /// </summary>
        public ListenerCommand<SavingFileSelectionMessage> CsvExportCommand
        {
            get
            {
                // The command is created on the first read and the same instance is returned
                // afterwards.
                if (_CsvExportCommand == null)
                {
                    _CsvExportCommand = new ListenerCommand<SavingFileSelectionMessage>(CsvExport);
                }

                return _CsvExportCommand;
            }
        }

        /// <summary>
        /// csv出力時のリプライコマンド
        /// </summary>
        /// <param name="message"></param>
        public void CsvExport(SavingFileSelectionMessage message)
        {
            // Response stays null when the save dialog is cancelled, so nothing is written in that
            // case.
            if (message.Response != null)
            {
                if (message.Response[0] != null)
                {
                    // Only the first selected path is used. Any existing file is overwritten
                    // because append is false, and it is written in Shift_JIS.
                    string saveFilePath = message.Response[0];
                    // A write failure is logged and otherwise ignored, so the user gets no message
                    // and a partly written file may be left behind.
                    try
                    {
                        // CSVファイル出力処理
                        using (System.IO.StreamWriter sw = new System.IO.StreamWriter(saveFilePath, false, System.Text.Encoding.GetEncoding("shift_jis")))
                        {
                            // タイトル行を記載
                            sw.WriteLine(string.Join(",", GlobalParams.PRINTER_LOG_TITLE_ARRAY));
                            // Each item is used as dynamic, so the fields below resolve at run
                            // time. The text fields are wrapped in quotes, and quotes inside them
                            // are doubled.
                            foreach (dynamic iteminfo in ItemInfos)
                            {
                                // 各行を記載
                                sw.WriteLine($"{iteminfo.PrintDateTime},\"{iteminfo.DocumentName?.Replace("\"", "\"\"")}\",{iteminfo.PageNum},{(iteminfo.Watermark == true ? Properties.Resources.UiTextEnable : Properties.Resources.UiTextDisable)},\"{iteminfo.PrinterName?.Replace("\"", "\"\"")}\",\"{iteminfo.PaperSize?.Replace("\"", "\"\"")}\",{(iteminfo.ColorPrint == true ? Properties.Resources.UiTextColor : Properties.Resources.UiTextMonochrome)},{(iteminfo.BothSidePrint == true ? Properties.Resources.UiTextDuplex : Properties.Resources.UiTextSingleSide)},\"{iteminfo.AppName?.Replace("\"", "\"\"")}\"");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // The exception object goes to the log with the message, so the stack
                        // trace is recorded.
                        AutoDailyLogger.Log.Error("CsvExport error", e);
                    }
                }
            }
        }

        /// <summary>
        /// 履歴削除コマンド
        /// </summary>
        private ListenerCommand<ConfirmationMessage> _DeleteAllLogCommand;

        /// <summary>
        /// 履歴削除コマンドを取得
        /// </summary>
        public ListenerCommand<ConfirmationMessage> DeleteAllLogCommand
        {
            get
            {
                if (_DeleteAllLogCommand == null)
                {
                    _DeleteAllLogCommand = new ListenerCommand<ConfirmationMessage>(DeleteAllLog);
                }

                return _DeleteAllLogCommand;
            }
        }

        /// <summary>
        /// 履歴を全て削除する
        /// </summary>
        /// <param name="message"></param>
        public void DeleteAllLog(ConfirmationMessage message)
        {
            // Response is compared with true, so both a "No" answer and a closed dialog with no
            // answer skip the deletion.
            if (message.Response == true)
            {
                // The list is cleared before the file is deleted, so the screen is empty even if
                // the delete then fails.
                ItemInfos.Clear();
                try
                {
                    // File.Delete raises no error when the file is already missing, so only
                    // failures such as a locked file reach the catch.
                    System.IO.File.Delete(GlobalParams.PrinterStoragePath);
                }
                catch (Exception e)
                {
                    AutoDailyLogger.Log.Error("PrinterStoragePath File.Delete error", e);
                }
                // The totals are recomputed from the now empty list, giving zero, and FileSize
                // shows 0 unless the delete failed and the file is still there.
                CheckInfo();
            }
        }

        /// <summary>
        /// 検索結果数
        /// </summary>
        private int _NumberOfItems;

        /// <summary>
        /// 検索結果数を取得
        /// </summary>
        public int NumberOfItems
        {
            get { return _NumberOfItems; }
            set
            {
                // Each setter below follows the same pattern: it returns early on an unchanged
                // value, so the view only gets a PropertyChanged event on a real change.
                if (_NumberOfItems == value)
                    return;
                _NumberOfItems = value;
                RaisePropertyChanged("NumberOfItems");
            }
        }

        /// <summary>
        /// 印刷枚数
        /// </summary>
        private int _PrintNum;

        /// <summary>
        /// 印刷枚数を取得
        /// </summary>
        public int PrintNum
        {
            get { return _PrintNum; }
            set
            {
                if (_PrintNum == value)
                    return;
                _PrintNum = value;
                RaisePropertyChanged("PrintNum");
            }
        }

        /// <summary>
        /// カラー印刷枚数
        /// </summary>
        private int _ColorPrintNum;

        /// <summary>
        /// カラー印刷枚数を取得
        /// </summary>
        public int ColorPrintNum
        {
            get { return _ColorPrintNum; }
            set
            {
                if (_ColorPrintNum == value)
                    return;
                _ColorPrintNum = value;
                RaisePropertyChanged("ColorPrintNum");
            }
        }

        /// <summary>
        /// モノクロ印刷枚数
        /// </summary>
        private int _MonochromePrintNum;

        /// <summary>
        /// モノクロ印刷枚数を取得
        /// </summary>
        public int MonochromePrintNum
        {
            get { return _MonochromePrintNum; }
            set
            {
                if (_MonochromePrintNum == value)
                    return;
                _MonochromePrintNum = value;
                RaisePropertyChanged("MonochromePrintNum");
            }
        }

        /// <summary>
        /// 履歴ファイルサイズ[Byte]
        /// </summary>
        private long _FileSize;

        /// <summary>
        /// 履歴ファイルサイズ[Byte]を取得
        /// </summary>
        public long FileSize
        {
            get { return _FileSize; }
            set
            {
                if (_FileSize == value)
                    return;
                _FileSize = value;
                RaisePropertyChanged("FileSize");
            }
        }

        /// <summary>
        /// 履歴取得期間(月)
        /// </summary>
        private long _DataPeriod;

        /// <summary>
        /// 履歴取得期間(月)を取得
        /// </summary>
        public long DataPeriod
        {
            get { return _DataPeriod; }
            set
            {
                if (_DataPeriod == value)
                    return;
                _DataPeriod = value;
                RaisePropertyChanged("DataPeriod");
            }
        }

        /// <summary>
        /// 画面選択時の処理
        /// </summary>
        public void Selected()
        {
            // The list is refilled from scratch on every visit, so earlier search results are
            // dropped.
            this.ItemInfos.Clear();
            // Both range bounds are DateTime(0), and the callback adds each record as it is read.
            // The callback returns false for every record.
            MonitorImporter.Instance.LogReadByPeriod(new DateTime(0), new DateTime(0), MAX_LIST_NUM, 
                (PrintOperationInfoEx info) =>
                {
                    ItemInfos.Add(ToDynamic(info));
                    return false;
                });
            // The totals must be recomputed after the list is filled, because they are read from
            // ItemInfos.
            CheckInfo();
            // The notice appears when the count equals the cap, so a history of exactly 10000
            // records shows it too.
            if(ItemInfos.Count == MAX_LIST_NUM)
                MessageBox.Show(string.Format(Properties.Resources.UiMsgCantShowOver, MAX_LIST_NUM), GlobalParams.ProductName);
        }

        /// <summary>
        /// The fields are set through dynamic, so a misspelled property name only fails at run
        /// time. CsvExport and CheckInfo read these same names.
        /// </summary>
        dynamic ToDynamic(PrintOperationInfoEx info)
        {
            dynamic newInfo = new ItemInfo();
            // A fixed en-US culture keeps the date text the same whatever the user's regional
            // settings are, in both the list and the CSV.
            newInfo.PrintDateTime = info.OperationDateTime.ToString(GlobalParams.DATE_TIME_FORMAT, new CultureInfo("en-US"));
            newInfo.DocumentName = info.Title;
            newInfo.PageNum = info.PageNum;
            newInfo.Watermark = info.DoWatermarkPrint;
            newInfo.PrinterName = info.PrinterName;
            newInfo.PaperSize = info.Size;
            newInfo.ColorPrint = info.Color;
            newInfo.BothSidePrint = info.Duplex;
            newInfo.AppName = info.ExePath;

            return newInfo;
        }

        /// <summary>
        /// 印刷履歴情報設定
        /// </summary>
        private void CheckInfo()
        {
            // 検索結果数
            this.NumberOfItems = this.ItemInfos.Count;
            // 印刷枚数
            this.PrintNum = ((IEnumerable<dynamic>)ItemInfos).Sum(i => (int)i.PageNum);
            // カラー印刷枚数
            this.ColorPrintNum = ((IEnumerable<dynamic>)ItemInfos).Where(i => i.ColorPrint == true).Sum(i => (int)i.PageNum);
            // モノクロ印刷枚数
            this.MonochromePrintNum = ((IEnumerable<dynamic>)ItemInfos).Where(i => i.ColorPrint == false).Sum(i => (int)i.PageNum);

            // The retention months come from user settings on every recompute, so a changed
            // setting shows after the next load.
            this.DataPeriod = GlobalSettings.User.ElapsedMonthIfDeleteAutomatically;

            // The size stays 0 when the file is missing or cannot be read, so the display never
            // keeps an old value.
            long size = 0;
            try
            {
                // 印刷履歴情報
                if (System.IO.File.Exists(GlobalParams.PrinterStoragePath))
                {
                    // FileInfo.Length can still throw if the file disappears between the check and
                    // the read, and the catch covers that case.
                    System.IO.FileInfo fi = new System.IO.FileInfo(GlobalParams.PrinterStoragePath);
                    size = fi.Length;
                }
            }
            catch (Exception e)
            {
                AutoDailyLogger.Log.Error("PrinterStoragePath CheckInfo error", e);
            }

            // The setter runs outside the try, so it still fires when the size lookup fails.
            FileSize = size;
        }

        /// <summary>
        /// キーワードによる検索処理
        /// </summary>
        /// <param name="arg">画面から渡されたパラメータ</param>
        private void OnKeyWordSearch(object arg)
        {
            ItemInfos.Clear();
            // The command parameter is cast straight to string, so the view must bind a string (or
            // null) here.
            var keyword = (string)arg;

            // The cap applies to the records fetched before filtering. The list can reach
            // MAX_LIST_NUM only when every fetched record matches, for example 10000 fetched with
            // 40 matches shows 40.
            var infos = MonitorImporter.Instance.GetStorageLogList<PrintOperationInfoEx>(new DateTime(0), MAX_LIST_NUM);
            foreach (var info in infos)
            {
                // IndexOf with one string argument is case-sensitive and uses the current culture,
                // so "Report" does not match "report".
                if (info.Title.IndexOf(keyword) >= 0)
                {
                    ItemInfos.Add(ToDynamic(info));
                }
            }
            // The totals reflect only the matching records, not the whole stored history.
            CheckInfo();
            if (ItemInfos.Count == MAX_LIST_NUM)
                MessageBox.Show(string.Format(Properties.Resources.UiMsgCantShowOver, MAX_LIST_NUM), GlobalParams.ProductName);
        }

        /// <summary>
        /// 期間検索の検索結果の表示処理
        /// </summary>
        /// <param name="arg">画面から渡されたパラメータ</param>
        private void OnPeriodSearch(object arg)
        {
            // From and To are read at the moment the command runs, so whatever the view has bound
            // to them by then is used.
            ItemInfos.Clear();
            // The upper bound is the midnight after To, so records later in the To day fall inside
            // the range. For example, with From and To on the same day, the range runs from that
            // day's midnight to the next midnight.
            foreach (PrintOperationInfoEx info in MonitorImporter.Instance.GetStorageLogList<PrintOperationInfoEx>(From.Date, MAX_LIST_NUM, To.Date.AddDays(1)))
            {
                ItemInfos.Add(ToDynamic(info));
            }
            // As in the other loads, the totals are recomputed only after the whole range has been
            // added.
            CheckInfo();
            if (ItemInfos.Count == MAX_LIST_NUM)
                MessageBox.Show(string.Format(Properties.Resources.UiMsgCantShowOver, MAX_LIST_NUM), GlobalParams.ProductName);
        }
    }
}
