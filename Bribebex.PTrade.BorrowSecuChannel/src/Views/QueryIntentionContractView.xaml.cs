/*
 * Code-behind for a WPF UserControl; its layout and bindings are all declared in paired XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.BorrowSecuChannel.Views
{
    /// <summary>
    /// QueryIntentionContractView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryIntentionContractView : UserControl
    {
        public QueryIntentionContractView()
        {
            // Loads that markup; named elements are null before this call.
            InitializeComponent();
        }
    }
}
