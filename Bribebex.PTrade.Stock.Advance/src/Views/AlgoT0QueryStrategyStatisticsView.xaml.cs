/*
 * WPF user control code-behind; the constructor's InitializeComponent call builds the element tree
 * from XAML.
 */
using System.Windows.Controls;
namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// AlgoT0QueryStrategyStatisticsView.xaml 的交互逻辑
    /// </summary>
    public partial class AlgoT0QueryStrategyStatisticsView : UserControl
    {
        public AlgoT0QueryStrategyStatisticsView()
        {
            InitializeComponent();
        }
    }
}
