using System.Windows.Controls;

namespace Bribebex.PTrade.Swap.Views
{
    /// <summary>
    /// 上级追加保证金申报查询
    /// </summary>
    public partial class SwapOptiPrePayQryView : UserControl
    {
        public SwapOptiPrePayQryView()
        {
            InitializeComponent();
        }
    }
}
