/*
 * UserControl code-behind whose constructor only builds the controls declared in its XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.ProgrammaticT0.Views
{
    /// <summary>
    /// QueryStrategyHisIncomeView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryStrategyHisIncomeView : UserControl
    {
        public QueryStrategyHisIncomeView()
        {
            // Named controls in the markup are unset until this call completes.
            InitializeComponent();
        }
    }
}
