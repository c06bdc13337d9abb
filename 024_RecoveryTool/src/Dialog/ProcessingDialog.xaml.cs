/*
 * Modal WPF window that runs a two-string action on a BackgroundWorker while showing a message,
 * and closes itself when the work ends. The constructor starts the worker at once. The completion
 * handler runs back on the thread that created the worker. It records success or the thrown
 * exception in Complete and Error before closing, so the caller reads them after ShowDialog
 * returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using RecoveryTool.Utilities;

namespace RecoveryTool.Dialog
{
    /// <summary>
    /// ProcessingDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class ProcessingDialog : Window
    {
        /// <summary>
        /// 完了フラグ
        /// </summary>
        public bool Complete { get; private set; }

        /// <summary>
        /// 処理中断による終了フラグ
        /// </summary>
        public bool CloseState { get; private set; }

        /// <summary>
        /// 異常発生フラグ
        /// </summary>
        public System.Exception Error { get; private set; }

        private BackgroundWorker backgroundWorker;
        private Action<string, string> action1;
        private string strParam1;
        private string strParam2;

        /// <summary>
        /// Resets the status flags; the public constructor chains here first.
        /// </summary>
        private ProcessingDialog()
        {
            InitializeComponent();
            Complete = false;
            CloseState = false;
            Error = null;
        }

        /// <summary>
        /// ダイアログを表示して処理を実行する。
        /// </summary>
        /// <param name="message">プログレスバー上部メッセージ</param>
        /// <param name="action">処理</param>
        public ProcessingDialog(string message, Action<string, string> action, string strParam1, string strParam2)
            : this()
        {
            InitializeComponent();
            this.action1 = action;
            this.strParam1 = strParam1;
            this.strParam2 = strParam2;
            ProcessMessage.Content = message;
            backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += DoWork;
            backgroundWorker.RunWorkerCompleted += WorkerCompleted;
            // The action starts before the caller shows the window. It runs off the UI thread, so
            // it must not touch controls.
            backgroundWorker.RunWorkerAsync();
        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {
            if (this.action1 != null)
                this.action1(strParam1, strParam2);
        }

        /// <summary>
        /// An exception thrown by the action arrives here in e.Error instead of being raised. That
        /// is how it reaches the caller through Error.
        /// </summary>
        private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                Complete = false;
            }
            else if (e.Error != null)
            {
                Complete = false;
                this.Error = e.Error;
            }
            else
            {
                Complete = true;
            }
            // Marks that the close comes from the finished work; it is set before Close, so it is
            // already true while the window closes.
            CloseState = true;
            Close();
        }
    }
}
