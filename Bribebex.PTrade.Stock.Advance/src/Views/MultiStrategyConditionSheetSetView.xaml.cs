/*
 * CWindow code-behind whose constructor only loads its XAML layout.
 */
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// MultiStrategyConditionSheetSetView.xaml 的交互逻辑
    /// </summary>
    public partial class MultiStrategyConditionSheetSetView : CWindow
    {
        public MultiStrategyConditionSheetSetView()
        {
            // Named controls are usable only after this call.
            InitializeComponent();
        }
    }
}
