/*
 * User control code-behind that only builds its content from the paired XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// SmartAlgoQueryEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class SmartAlgoQueryEntrustView : UserControl
    {
        public SmartAlgoQueryEntrustView()
        {
            // Creates the declared elements; skipping it leaves the control empty.
            InitializeComponent();
        }
    }
}
