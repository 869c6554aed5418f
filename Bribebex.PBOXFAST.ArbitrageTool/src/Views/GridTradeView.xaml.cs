/*
 * Builds the control from XAML and answers account requests only by marking them handled, so this
 * view assigns no account.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PBOXFAST.ArbitrageTool.Views
{
    /// <summary>
    /// GridTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class GridTradeView : UserControl
    {
        public GridTradeView()
        {
            InitializeComponent();
        }

        private void qcControl_AccountNeedEvent(object sender, SELLAFEN.AccountNeedEventArgs e)
        {
            e.Handled = true;
        }
    }
}
