/*
 * Runs either a test mail send or a Google reauthorization on a background task and collects the
 * messages those calls report into TestMailText for display. The mode is fixed at construction,
 * and Initialize starts the work, setting InProgress true before the task and false when it ends.
 * The work holds MailSendWrapper.LockObj, so it waits for and excludes any other code that locks
 * the same object. OutputLog is the callback handed to both mail calls.
 */
using System;
using Livet;
using Livet.Commands;
using Livet.Messaging;
using Livet.Messaging.Windows;
using System.Threading.Tasks;
using AutoDailyDevKit;
using MailSend;

namespace AutoDaily.ViewModels
{
    public class TestMailLogWindowVM : ViewModel
    {
        private string testMailText;
        public string TestMailText
        {
            get { return testMailText; }
            set
            {
                testMailText = value;
                RaisePropertyChanged("TestMailText");
            }
        }

        private bool inProgress;
        public bool InProgress
        {
            get { return inProgress; }
            set
            {
                inProgress = value;
                RaisePropertyChanged("InProgress");
            }
        }

        public enum ExecTypeEnum
        {
            SendTestMail,
            GoogleReauthorize
        }

        /// <summary>
        /// 実行モード
        /// </summary>
        private ExecTypeEnum ExecType;

        #region CloseCommand
        private ViewModelCommand _CloseCommand;

        public ViewModelCommand CloseCommand
        {
            get
            {
                if (_CloseCommand == null)
                    _CloseCommand = new ViewModelCommand(Close);
                return _CloseCommand;
            }
        }

        public void Close()
        {
            this.Messenger.Raise(new WindowActionMessage(WindowAction.Close, "Close"));
        }
        #endregion

        public TestMailLogWindowVM()
        {
            TestMailText = "";
            InProgress = false;
            ExecType = ExecTypeEnum.SendTestMail;
        }

        /// <summary>
        /// A call with no argument binds to the parameterless constructor above, so both paths
        /// default to SendTestMail.
        /// </summary>
        public TestMailLogWindowVM(ExecTypeEnum execType = ExecTypeEnum.SendTestMail)
        {
            TestMailText = "";
            InProgress = false;
            ExecType = execType;
        }

        public void Initialize()
        {
            InProgress = true;
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // Both branches and the reset of InProgress run inside this lock.
                lock (MailSendWrapper.LockObj)
                {
                    if (ExecType == ExecTypeEnum.SendTestMail)
                    {
                        //送信ポート番号
                        int port_number = 9;
                        //メール内容
                        var body = "<html><head></head><body>test</body></html>";
                        //フッター
                        var footer = "";
                        //件名文字列（nullは不可なので注意）
                        var subject = "test";

                        // Mail settings are built for the DAILY report type.
                        var smtpInfo = new SmtpInfoCreator().Create(EnumReportType.DAILY, "test");
                        //メール送信用のAPI
                        MailSend.MailSend.send(port_number, body, subject, footer, smtpInfo, OutputLog);
                    }
                    else if (ExecType == ExecTypeEnum.GoogleReauthorize)
                    {
                        MailSend.MailSend.GoogleAuthorize(OutputLog, true);
                    }

                    // Set from the background task, so the change notification is raised off the
                    // UI thread.
                    InProgress = false;
                }
            });
        }

        private void OutputLog(string msg)
        {
            // Messages are appended with no separator, so each message must carry its own line
            // break to appear on separate lines.
            TestMailText += msg;
            // Trailing CR and LF are trimmed only for the log entry; the displayed text keeps
            // them.
            AutoDailyLogger.Log.Info(msg.TrimEnd(new char[] { '\r', '\n' }));
        }

    }

}
