/*
 * WPF user control whose content and layout are declared entirely in its paired XAML markup.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// MultiStrategyTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class MultiStrategyTradeView : UserControl
    {
        public MultiStrategyTradeView()
        {
            // Loads the XAML-defined element tree; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
