using System.Windows;

namespace AutoDaily.Views
{
    /// <summary>
    /// TooltipWindow.xaml の相互作用ロジック (DataContext は TooltipVM)
    /// </summary>
    public partial class TooltipWindow : Window
    {
        public TooltipWindow()
        {
            InitializeComponent();
        }
    }
}
