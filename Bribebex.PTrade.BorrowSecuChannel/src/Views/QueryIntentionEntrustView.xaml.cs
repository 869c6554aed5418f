/*
 * Code-behind for a WPF UserControl; it adds nothing beyond loading its paired XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.BorrowSecuChannel.Views
{
    /// <summary>
    /// QueryIntentionEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryIntentionEntrustView : UserControl
    {
        public QueryIntentionEntrustView()
        {
            // Named elements from the markup exist only after this.
            InitializeComponent();
        }
    }
}
