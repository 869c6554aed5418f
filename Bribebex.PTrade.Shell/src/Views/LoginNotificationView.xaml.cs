/*
 * Code-behind for a WPF UserControl whose constructor just loads its XAML-declared content via
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Shell.Views
{
    /// <summary>
    /// LoginNotificationView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginNotificationView : UserControl
    {
        public LoginNotificationView()
        {
            InitializeComponent();
        }
    }
}
