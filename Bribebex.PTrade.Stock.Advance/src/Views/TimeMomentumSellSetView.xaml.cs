/*
 * Code-behind for a XAML-defined view whose constructor only loads the markup.
 */
using System.Windows;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// TimeMomentumSellSetView.xaml 的交互逻辑
    /// </summary>
    public partial class TimeMomentumSellSetView
    {
        public TimeMomentumSellSetView()
        {
            // Named elements are usable only after this call returns.
            InitializeComponent();
        }
    }
}
