/*
 * Code-behind for the GrabLimitUpEntrustPanelView UserControl, whose constructor only loads the
 * XAML layout.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// GrabLimitUpEntrustPanelView.xaml 的交互逻辑
    /// </summary>
    public partial class GrabLimitUpEntrustPanelView : UserControl
    {
        public GrabLimitUpEntrustPanelView()
        {
            InitializeComponent();
        }
    }
}
