/*
 * Code-behind for a user control whose content comes entirely from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Bribebex.PTrade.Account.Views
{
    /// <summary>
    /// BankTransferTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class BankTransferTradeView : UserControl
    {
        public BankTransferTradeView()
        {
            // Named elements from the markup stay null until this call loads it.
            InitializeComponent();

        }
    }
}
