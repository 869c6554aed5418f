/*
 * UserControl code-behind holding no logic of its own beyond building its XAML content.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.ProgrammaticT0.Views
{
    /// <summary>
    /// QueryStrategyStatisticsView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryStrategyStatisticsView : UserControl
    {
        public QueryStrategyStatisticsView()
        {
            // Instantiates the markup's controls; named elements cannot be used before this call.
            InitializeComponent();
        }
    }
}
