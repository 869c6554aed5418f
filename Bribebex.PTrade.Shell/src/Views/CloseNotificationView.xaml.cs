/*
 * Code-behind for a CWindow whose constructor only loads its XAML-defined content via
 * InitializeComponent.
 */
using System.Windows;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Shell.Views
{
    /// <summary>
    /// CloseNotificationView.xaml 的交互逻辑
    /// </summary>
    public partial class CloseNotificationView : CWindow
    {
        public CloseNotificationView()
        {
            InitializeComponent();
        }
    }
}
