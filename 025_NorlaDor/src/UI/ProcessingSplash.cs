using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace NorlaDor.UI
{
    /// <summary>
    /// 処理中ダイアログ。表示されてから action を別スレッドで実行し、終わると隠れて ShowDialog が戻る。
    /// 呼び出し側がその後で Close する。
    /// </summary>
    public class ProcessingSplash : Window
    {
        /// <summary>
        /// action が例外なく終わったか
        /// </summary>
        public bool complete { get; private set; }

        public ProcessingSplash(string message, Action action)
        {
            Width = 360;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new Label { Content = message });
            panel.Children.Add(new ProgressBar { Height = 20, IsIndeterminate = true });
            Content = panel;

            var worker = new BackgroundWorker();
            worker.DoWork += (s, e) => action();
            // RunWorkerCompleted は UI スレッドで呼ばれる。Hide でモーダル表示が終わる。
            worker.RunWorkerCompleted += (s, e) =>
            {
                complete = e.Error == null;
                Hide();
            };
            ContentRendered += (s, e) => worker.RunWorkerAsync();
        }
    }
}
