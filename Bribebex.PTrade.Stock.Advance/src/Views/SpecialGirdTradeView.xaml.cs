/*
 * User control code-behind; the constructor only loads the layout declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// SpecialGirdTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class SpecialGirdTradeView : UserControl
    {
        public SpecialGirdTradeView()
        {
            // Builds the visual tree from the markup.
            InitializeComponent();
        }
    }
}
