/*
 * Code-behind for the whitelist-add dialog. The constructor binds a new AddWhiteListDlgViewModel,
 * Cancel closes the dialog with a false result, and a recursive helper searches the visual tree
 * for a control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Gardalix.AdminSettings.Views
{
	/// <summary>
	/// AddWhiteListDlg.xaml の相互作用ロジック
	/// </summary>
	public partial class AddWhiteListDlg : Window
	{
		public AddWhiteListDlg()
		{
			InitializeComponent();
			// 呼び出し元 (MainWindowViewModel) はここで作ったビューモデルに InitData する
			this.DataContext = new ViewModels.AddWhiteListDlgViewModel();
		}

		private void BtnCancel_Click(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult closes a window opened with ShowDialog, and ShowDialog then
			// returns false.
			this.DialogResult = false;
		}

		private System.Windows.DependencyObject FindControl(System.Windows.DependencyObject obj, System.Type controlType)
		{
			if (obj == null)
				return null;
			// Matches the exact runtime type only, so subclasses do not match. The search is
			// depth-first and returns the first hit in child order.
			if (obj.GetType() == controlType)
				return obj;

			var childCount = System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj);
			for (var i = 0; i < childCount; ++i)
			{
				var child = System.Windows.Media.VisualTreeHelper.GetChild(obj, i);
				var result = FindControl(child, controlType);
				if (result != null && result.GetType() == controlType)
					return result;
			}
			return null;
		}
	}
}
