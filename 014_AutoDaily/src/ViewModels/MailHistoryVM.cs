/*
 * Shows the mail send log and offers two file actions on it. The constructor fills ItemInfos
 * through MailLogReaderWriter.Read, one callback per entry. CsvExport writes those entries to a
 * path chosen in a save dialog, and DeleteAllLog empties both the list and the log file after a
 * confirmation. Both commands are created on first access and receive the dialog results as Livet
 * messages.
 */
using Livet;
using Livet.Commands;
using Livet.Messaging;
using Livet.Messaging.IO;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using AutoDaily.LogReaderWriter;
using AutoDailyDevKit;
using NorlaDor;

namespace AutoDaily.ViewModels
{
    public class MailHistoryVM
        : ViewModel
    {
        public ObservableCollection<ItemInfo> ItemInfos { get; set; }

        /// <summary>
        /// Desktop path with a trailing backslash, ready to serve as a dialog's starting folder.
        /// </summary>
        public string InitialDirectory
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)
                        + @"\";
            }
        }

        private ListenerCommand<SavingFileSelectionMessage> _CsvExportCommand;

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

        public void CsvExport(SavingFileSelectionMessage message)
        {
            // A null response means no file was chosen, so nothing is written.
            if (message.Response != null
                && message.Response[0] != null)
            {
                var filePath = message.Response[0];

                try
                {
                    // Append is false, so an existing file is overwritten; text is encoded as
                    // Shift_JIS.
                    using (var sw = new System.IO.StreamWriter(filePath, false, Encoding.GetEncoding("shift_jis")))
                    {
                        // A header row from MAIL_LOG_TITLE_ARRAY comes first, then one row per
                        // entry: the send time, the report type name looked up by the enum's
                        // integer value, and the quoted message.
                        sw.WriteLine(String.Join(",", GlobalParams.MAIL_LOG_TITLE_ARRAY));

                        // The message is quoted, with its quotes doubled, as it may hold commas.
                        foreach (dynamic info in this.ItemInfos)
                        {
                            sw.WriteLine($"{info.SendDateTime},{GlobalParams.REPORT_TYPE_ARRAY[(int)info.ReportType]},\"{info.Message.Replace("\"", "\"\"")}\"");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Write errors are logged and not rethrown.
                    AutoDailyLogger.Log.Error("CsvExport error", ex);
                }
            }
        }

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

        public void DeleteAllLog(ConfirmationMessage message)
        {
            // Only an explicit yes proceeds; a dialog with no value or a no answer does nothing.
            if (message.Response.HasValue
                && message.Response.Value)
            {
                // The list is cleared before the delete, so it stays empty even if deleting the
                // file fails and is only logged.
                this.ItemInfos.Clear();
                try
                {
                    System.IO.File.Delete(GlobalParams.MailLogFilePath);
                }
                catch (Exception ex)
                {
                    AutoDailyLogger.Log.Error("File.Delete error", ex);
                }
            }
        }

        public MailHistoryVM()
        {
            this.ItemInfos = new ObservableCollection<ItemInfo>();

            // Each entry read from the log is appended in the order the reader reports it.
            MailLogReaderWriter.Read((info) =>
            {
                this.ItemInfos.Add(info);
            });
        }
    }
}
