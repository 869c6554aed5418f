/*
 * UserControl code-behind that only loads the markup declared in its XAML file.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.ProgrammaticT0.Views
{
    /// <summary>
    /// QueryStrategySignalView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryStrategySignalView : UserControl
    {
        public QueryStrategySignalView()
        {
            // Any named element from the markup is null until this returns.
            InitializeComponent();
        }
    }
}
