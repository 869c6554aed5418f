/*
 * UserControl code-behind that adds no behavior of its own beyond loading its XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.ProgrammaticT0.Views
{
    /// <summary>
    /// QueryStrategyEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryStrategyEntrustView : UserControl
    {
        public QueryStrategyEntrustView()
        {
            // Must run before any named element from the markup is used.
            InitializeComponent();
        }
    }
}
