/*
 * Code-behind for a WPF UserControl whose layout lives entirely in the paired XAML file.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.BorrowSecuChannel.Views
{
    /// <summary>
    /// QueryIntentionExtendEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryIntentionExtendEntrustView : UserControl
    {
        public QueryIntentionExtendEntrustView()
        {
            // Loads that markup, creating the control's elements and named fields.
            InitializeComponent();
        }
    }
}
