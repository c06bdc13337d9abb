using System.Windows;

namespace Gardalix.AdminSettings.Views
{
	/// <summary>
	/// DeviceRegisterWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class DeviceRegisterWindow : Window
	{
		public DeviceRegisterWindow()
		{
			InitializeComponent();
		}
	}
}
