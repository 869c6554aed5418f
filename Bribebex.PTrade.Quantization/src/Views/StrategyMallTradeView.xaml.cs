/*
 * Code-behind for the strategy mall trade view; it only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// StrategyMallTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class StrategyMallTradeView : UserControl
    {
        public StrategyMallTradeView()
        {
            InitializeComponent();
        }
    }
}
