/*
 * Code-behind for a WPF UserControl; all of its content is declared in its paired XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.BorrowSecuChannel.Views
{
    /// <summary>
    /// QueryIntentionLendCodeView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryIntentionLendCodeView : UserControl
    {
        public QueryIntentionLendCodeView()
        {
            // Builds the visual tree; named elements are unset until then.
            InitializeComponent();
        }
    }
}
