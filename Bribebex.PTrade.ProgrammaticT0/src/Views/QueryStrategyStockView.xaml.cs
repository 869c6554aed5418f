/*
 * UserControl code-behind whose constructor only loads the controls its XAML declares.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.ProgrammaticT0.Views
{
    /// <summary>
    /// QueryStrategyStockView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryStrategyStockView : UserControl
    {
        public QueryStrategyStockView()
        {
            // Named controls from the markup are null until this call.
            InitializeComponent();
        }
    }
}
