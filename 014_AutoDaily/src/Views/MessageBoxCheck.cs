using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using AutoDaily.ViewModels;

namespace AutoDaily.Views
{
    /// <summary>
    /// 「次回から表示しない」付きのメッセージボックス。OK で DialogResult が true になる。
    /// </summary>
    public class MessageBoxCheck : Window
    {
        public MessageBoxCheck()
        {
            // Callers set Message and read NoShowAnymore through this DataContext, which the
            // bindings below use.
            DataContext = new MessageBoxCheckVM();
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            var message = new TextBlock { Margin = new Thickness(16), MaxWidth = 480, TextWrapping = TextWrapping.Wrap };
            // nameof keeps the binding paths in step with a renamed view model property.
            message.SetBinding(TextBlock.TextProperty, nameof(MessageBoxCheckVM.Message));
            var noShowAnymore = new CheckBox { Margin = new Thickness(16, 0, 16, 8), Content = Properties.Resources.UiMsgNoShowDialogBoxAnymore };
            noShowAnymore.SetBinding(ToggleButton.IsCheckedProperty, nameof(MessageBoxCheckVM.NoShowAnymore));
            // IsDefault lets Enter press OK.
            var ok = new Button { Margin = new Thickness(16, 8, 16, 16), Width = 80, HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true, Content = "OK" };
            // Setting DialogResult closes the window; it only works when shown with ShowDialog,
            // which returns false if closed any other way.
            ok.Click += (sender, e) => DialogResult = true;

            var panel = new StackPanel();
            panel.Children.Add(message);
            panel.Children.Add(noShowAnymore);
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}
