/*
 * Code-behind for a plain WPF UserControl that adds nothing beyond loading its XAML content in the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Shell.Views
{
    /// <summary>
    /// FutuReturnNotificationView.xaml 的交互逻辑
    /// </summary>
    public partial class FutuReturnNotificationView : UserControl
    {
        public FutuReturnNotificationView()
        {
            InitializeComponent();
        }
    }
}
