using System.Windows;

namespace Gardalix.AdminSettings.Views
{
	/// <summary>
	/// MainWindowEx.xaml の相互作用ロジック (起動ウィンドウ、DataContext は MainWindowViewModel)
	/// </summary>
	public partial class MainWindowEx : Window
	{
		public MainWindowEx()
		{
			InitializeComponent();
		}

		private void BtnCancel_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
