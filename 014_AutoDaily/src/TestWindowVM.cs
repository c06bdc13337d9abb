/*
 * View model of the admin message screen. On construction it loads every stored AdminMessage row
 * from the SQLite database at GlobalParams.AdminMessageStoragePath into AdminMessages. It also
 * offers a command that opens a web link with the system's default handler.
 */
using Livet.Behaviors;
using System.Windows;
using System.Windows.Interactivity;
using System;
using Livet;
using AutoDailyDevKit;
using System.Windows.Threading;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Windows.Annotations;
using System.Windows.Annotations.Storage;
using System.Linq.Expressions;
using System.Xml.Serialization;
using TalviRia;

namespace AutoDaily {
    /// <summary>
    /// 管理者メッセージ表示画面
    /// </summary>
    public class TestWindowVM {
        public ObservableCollection<AdminMessage> AdminMessages {
            get;
            set;
        }

        public ICommand DownloadFileCommand {
            get;
            private set;
        }

        private string ConnectionString {
            get {
                return "Data Source=" + GlobalParams.AdminMessageStoragePath;
            }
        }

        public TestWindowVM() {
            AdminMessages = new ObservableCollection<AdminMessage>();

            // LapisDBが無い場合は作る
            // Runs before the read so that a newly created database file already has the
            // AdminMessage table, with the columns of AdminMessageStorageManager that stores the messages.
            NorlaDor.Singleton<AutoDaily.StorageManager.AdminMessageStorageManager>.Instance.Start();

            // The connection is disposed when the block ends, so all rows are copied into the
            // collection before that.
            using (System.Data.SQLite.SQLiteConnection connection = new System.Data.SQLite.SQLiteConnection(ConnectionString)) {
                try {
                    // LapisDBからデータを配列に入れる
                    DataContext context = new DataContext(connection);
                    var Table = from item in context.GetTable<AdminMessage>() select item;
                    // The query runs only when it is enumerated here, so open and read errors are
                    // caught and ignored. A failure partway through keeps the rows already added,
                    // and a failure at the start leaves the list empty.
                    foreach (AdminMessage item in Table) {
                        AdminMessages.Add(item);
                    }
                } catch (Exception) {
                }
            }

            // ダウンロードコマンド初期化
            DownloadFileCommand = new NorlaDor.RelayCommand((arg) => {
                // The command parameter is the link text. Anything that is not an absolute http or
                // https address is ignored, so local paths and other schemes are never launched.
                string fileUrl = (string)arg;
                Uri fileUri;
                if (!Uri.TryCreate(fileUrl, UriKind.Absolute, out fileUri) ||
                    (fileUri.Scheme != Uri.UriSchemeHttp && fileUri.Scheme != Uri.UriSchemeHttps)) {
                    return;
                }
                try {
                    // Passes the address to the shell, which opens it with the default handler for
                    // web links, and any start error is ignored.
                    System.Diagnostics.Process.Start(fileUri.AbsoluteUri);
                } catch (Exception) {
                }
            });
        }
    }
}
