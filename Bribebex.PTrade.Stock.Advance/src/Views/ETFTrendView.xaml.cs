/*
 * Code-behind for a UserControl that is hosted inside other elements rather than shown as a
 * window.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// ETFTrendView.xaml 的交互逻辑
    /// </summary>
    public partial class ETFTrendView : UserControl
    {
        public ETFTrendView()
        {
            // Loads its XAML.
            InitializeComponent();
        }
    }
}
