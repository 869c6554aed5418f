/*
 * A UserControl that builds its XAML-declared content when constructed, with no other code here.
 */
using DevExpress.Xpf.Grid;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// GridStrategyView.xaml 的交互逻辑
    /// </summary>
    public partial class GridStrategyView : UserControl
    {
        public GridStrategyView()
        {
            InitializeComponent();
        }
    }
}
