/*
 * Minimal WPF code-behind that only instantiates the UserControl defined in its XAML file.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// QueryBondTradeDealView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryBondTradeDealView : UserControl
    {
        public QueryBondTradeDealView()
        {
            // Generated from the XAML, this call builds the visual tree and wires up its named
            // elements.
            InitializeComponent();
        }
    }
}
