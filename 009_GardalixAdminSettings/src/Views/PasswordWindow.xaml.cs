using System.Windows;

namespace Gardalix.AdminSettings.Views
{
	/// <summary>
	/// PasswordWindow.xaml の相互作用ロジック (DataContext は TransitionMessage の PasswordWindowViewModel)
	/// </summary>
	public partial class PasswordWindow : Window
	{
		public PasswordWindow()
		{
			InitializeComponent();
		}

		// PasswordBox.Password はバインドできないので、入力のたびにビューモデルへ渡す
		private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
		{
			((ViewModels.PasswordWindowViewModel)this.DataContext).Password = this.passwordBox.Password;
		}
	}
}
