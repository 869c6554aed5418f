/*
 * UserControl code-behind with no state or logic beyond loading its paired XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.ProgrammaticT0.Views
{
    /// <summary>
    /// QueryStrategyIncomeView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryStrategyIncomeView : UserControl
    {
        public QueryStrategyIncomeView()
        {
            // Creates the XAML-declared controls; named fields are null before it.
            InitializeComponent();
        }
    }
}
