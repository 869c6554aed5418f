/*
 * Code-behind for a window built on CWindow, adding nothing beyond its XAML.
 */
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// ConvertibleAutoArbitrageBlackListView.xaml 的交互逻辑
    /// </summary>
    public partial class ConvertibleAutoArbitrageBlackListView : CWindow
    {
        public ConvertibleAutoArbitrageBlackListView()
        {
            // Loads the paired XAML markup.
            InitializeComponent();
        }
    }
}
