/*
 * Backs a USB operation history screen: a period search pulls up to 10000 USB operation entries
 * from the monitor importer's store between the From and To days, turns each into a display row
 * and refills ItemInfos. The CSV export writes those same rows to a Shift_JIS file. The delete-all
 * command empties the list and removes the SQLite store file and the USB log folder. After
 * searches, deletions and selection, CheckInfo refreshes the shown store file size and the
 * automatic deletion period.
 */
using AutoDailyDevKit;
using TalviRia;
using static AutoDaily.AutoDailyLogger;
using Livet;
using Livet.Commands;
using Livet.Messaging;
using Livet.Messaging.IO;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;
using NorlaDor;
using ADMonitorImporter;
using System.IO;
using System.Windows;


namespace AutoDaily.ViewModels
{
    public class UsbHistoryVM : ViewModel
    {
        /// <summary>
        /// Caps both the query and the list; a result that reaches exactly this count triggers the
        /// warning in OnPeriodSearch.
        /// </summary>
        private readonly int MAX_LIST_NUM = 10000;


        /// <summary>
        /// 検索開始日
        /// </summary>
        public DateTime From { get; set; }

        /// <summary>
        /// 検索終了日
        /// </summary>
        public DateTime To { get; set; }

        /// <summary>
        /// 期間検索ボタン
        /// </summary>
        public ICommand PeriodSearch { get; set; }
        /// <summary>
        /// 一覧データ
        /// </summary>
        public ObservableCollection<ItemInfo> ItemInfos { get; set; }

        /// <summary>
        /// 初期フォルダパス（デスクトップ）
        /// </summary>
        public string InitialDirectory
        {
            get
            {
                // The trailing backslash makes the path end in a separator, so a dialog opens
                // inside the desktop folder.
                return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + @"\";
            }
        }

        /// <summary>
        /// csv出力ボタン
        /// </summary>
        private ListenerCommand<SavingFileSelectionMessage> _CsvExportCommand;

        /// <summary>
        /// Built once on first access and reused after that, so the view always binds to the same
        /// command instance.
        /// </summary>
        public ListenerCommand<SavingFileSelectionMessage> CsvExportCommand
        {
            get
            {
                if (_CsvExportCommand == null)
                {
                    _CsvExportCommand = new ListenerCommand<SavingFileSelectionMessage>(CsvExport);
                }
                return _CsvExportCommand;
            }
        }

        /// <summary>
        /// csv書き出し
        /// </summary>
        public void CsvExport(SavingFileSelectionMessage message)
        {
            // If the save dialog was cancelled, Response is null and nothing is written.
            if (message.Response != null && message.Response[0] != null)
            {
                string path = message.Response[0];
                try
                {
                    // Passing false overwrites any existing file instead of appending to it.
                    using (StreamWriter sw = new StreamWriter(path, false, Encoding.GetEncoding("shift_jis")))
                    {
                        sw.WriteLine(string.Join(",", GlobalParams.USB_LOG_TITLE_ARRAY));
                        foreach (dynamic info in ItemInfos)
                        {
                            // The field order must match the header columns from
                            // USB_LOG_TITLE_ARRAY. The first three fields are written bare, and
                            // the free-text fields are wrapped in double quotes.
                            sw.WriteLine(string.Format("{0},{1},{2},\"{3}\",\"{4}\",\"{5}\",\"{6}\",\"{7}\"",
                                                       info.UsbOperationDateTime, info.UsbOperationType,
                                                       info.DriveLetter, info.FileName,
                                                       info.VendorName, info.ProductName,
                                                       info.SerialNum, info.Description));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("CsvExport error", ex);
                }
            }
        }

        /// <summary>
        /// ログ全消しボタン
        /// </summary>
        private ListenerCommand<ConfirmationMessage> _DeleteAllLogCommand;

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
        /// ログ全消し
        /// </summary>
        public void DeleteAllLog(ConfirmationMessage message)
        {
            // A dismissed dialog leaves Response without a value, and a "No" answer gives false;
            // in both cases nothing is deleted.
            if (message.Response.HasValue)
            {
                if (message.Response.Value)
                {
                    ItemInfos.Clear();
                    try
                    {
                        // The store's rows go with its file, as in the print history, before the
                        // legacy folder, which is usually already gone after the store's import.
                        File.Delete(Path.Combine(GlobalParams.SettingFolderPath, "UsbOperationLog.sqlite"));
                        // This shares a try block with the file delete, so if the store file can't
                        // be removed, the folder is left as well.
                        Directory.Delete(GlobalParams.UsbOperationFolderPath, true);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Directory.Delete error", ex);
                    }
                    // Runs after the deletion so the shown size drops to 0: the missing file makes
                    // CheckInfo log an error and keep 0.
                    CheckInfo();
                }
            }
        }

        private long _FileSize;
        public long FileSize
        {
            get { return _FileSize; }
            set
            {
                // The change notification fires only when the value actually changes, so the same
                // size again does not refresh bindings.
                if (_FileSize != value)
                {
                    _FileSize = value;
                    RaisePropertyChanged("FileSize");
                }
            }
        }

        private long _DataPeriod;
        public long DataPeriod
        {
            get { return _DataPeriod; }
            set
            {
                if (_DataPeriod != value)
                {
                    _DataPeriod = value;
                    RaisePropertyChanged("DataPeriod");
                }
            }
        }

        public UsbHistoryVM()
        {
            PeriodSearch = new RelayCommand(OnPeriodSearch);

            From = DateTime.Now.Date;
            To = DateTime.Now.Date;
            ItemInfos = new ObservableCollection<ItemInfo>();
            // _FileSize already starts at 0, so this raises no notification.
            FileSize = 0;
        }

        /// <summary>
        /// Only clears the rows and refreshes the size; no search runs until the user starts one.
        /// </summary>
        public void Selected()
        {
            ItemInfos.Clear();
            CheckInfo();
        }

        private dynamic ToDynamic(UsbOperationInfo info)
        {
            dynamic retVal = new ItemInfo();
            // Uses the en-US culture so the date text in the list and in the CSV is the same on
            // any machine.
            retVal.UsbOperationDateTime = info.OperationDateTime.ToString(GlobalParams.DATE_TIME_FORMAT, new CultureInfo("en-US"));
            retVal.UsbOperationType = info.Type;
            retVal.DriveLetter = info.DriveLetter;
            retVal.FileName = info.CopyToFileName;
            retVal.VendorName = info.VendorName;
            retVal.ProductName = info.ProductName;
            retVal.SerialNum = info.SerialName;
            retVal.Description = info.Description;
            return retVal;
        }

        /// <summary>
        /// ファイルサイズチェック
        /// </summary>
        private void CheckInfo()
        {
            long fileSize = 0;
            string dbPath = Path.Combine(GlobalParams.SettingFolderPath, "UsbOperationLog.sqlite");
            try
            {
                FileInfo fi = new FileInfo(dbPath);
                // If the store file doesn't exist yet, FileInfo.Length throws; the error is logged
                // and the size stays 0.
                fileSize += fi.Length;
            }
            catch (Exception ex)
            {
                Log.Error("CheckInfo error", ex);
            }
            // Copied from user settings on every check, so changes to the setting show up on the
            // next search, deletion or selection.
            DataPeriod = GlobalSettings.User.ElapsedMonthIfDeleteAutomatically;
            FileSize = fileSize;
        }

        private void OnPeriodSearch(object arg)
        {
            ItemInfos.Clear();

            // The upper bound is midnight after To. When From and To are the same day, entries
            // from all of that day's hours fall below it.
            foreach (UsbOperationInfo info in MonitorImporter.Instance.GetStorageLogList<UsbOperationInfo>(From.Date, MAX_LIST_NUM, To.Date.AddDays(1)))
            {
                ItemInfos.Add(ToDynamic(info));
            }

            CheckInfo();

            // Reaching exactly 10000 rows is taken as a sign that some entries were cut off. The
            // user is told the limit.
            if (ItemInfos.Count == MAX_LIST_NUM)
            {
                MessageBox.Show(string.Format(Properties.Resources.UiMsgCantShowOver, MAX_LIST_NUM), GlobalParams.ProductName);
            }
        }
    }
}
