/*
 * Code-behind for the main window. Its constructor only loads the layout defined in XAML and adds
 * no logic.
 */
using System.Windows;
using System.Windows.Controls;
using NorlaDor;
using AutoDailyDevKit;

namespace Gardalix.AdminSettings.Views
{
	/// <summary>
	/// MainWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class MainWindow : Window
	{
		public MainWindow()
		{
			InitializeComponent();
		}
	}
}
