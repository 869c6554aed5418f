/*
 * CWindow code-behind; the constructor loads the layout from the paired XAML and does nothing
 * else.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// GridTradeParameterView.xaml 的交互逻辑
    /// </summary>
    public partial class GridTradeParameterView : CWindow
    {
        public GridTradeParameterView()
        {
            // Generated method that creates the markup's elements.
            InitializeComponent();
        }
    }
}
