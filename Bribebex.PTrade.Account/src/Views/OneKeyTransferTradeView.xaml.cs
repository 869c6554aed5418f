/*
 * Code-behind for a user control that loads its XAML content and adds nothing further.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Bribebex.PTrade.Account.Views
{
    /// <summary>
    /// OneKeyTransferTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class OneKeyTransferTradeView : UserControl
    {
        public OneKeyTransferTradeView()
        {

            // Named elements are null before this call.
            InitializeComponent();

        }

    }
}
