/*
 * Code-behind for a WPF UserControl with no logic of its own beyond loading its XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.BorrowSecuChannel.Views
{
    /// <summary>
    /// QueryIntentionCodeSummaryView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryIntentionCodeSummaryView : UserControl
    {
        public QueryIntentionCodeSummaryView()
        {
            // Creates the visual tree and named fields from markup.
            InitializeComponent();
        }
    }
}
