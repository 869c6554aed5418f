/*
 * User control code-behind that simply instantiates the content declared in XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// SmartAlgoEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class SmartAlgoEntrustView : UserControl
    {
        public SmartAlgoEntrustView()
        {
            // Without this call the control stays blank and named fields null.
            InitializeComponent();
        }
    }
}
