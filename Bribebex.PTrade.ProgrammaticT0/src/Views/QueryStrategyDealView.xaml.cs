/*
 * UserControl code-behind with no logic beyond building the element tree from its XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.ProgrammaticT0.Views
{
    /// <summary>
    /// QueryStrategyDealView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryStrategyDealView : UserControl
    {
        public QueryStrategyDealView()
        {
            // Named elements from the markup are null until this call.
            InitializeComponent();
        }
    }
}
