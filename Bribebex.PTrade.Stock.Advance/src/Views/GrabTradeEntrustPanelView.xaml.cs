/*
 * User control code-behind that does nothing beyond loading its XAML content.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// GrabTradeEntrustPanelView.xaml 的交互逻辑
    /// </summary>
    public partial class GrabTradeEntrustPanelView : UserControl
    {
        public GrabTradeEntrustPanelView()
        {
            // Builds the element tree; named fields are null before this call.
            InitializeComponent();
        }
    }
}
