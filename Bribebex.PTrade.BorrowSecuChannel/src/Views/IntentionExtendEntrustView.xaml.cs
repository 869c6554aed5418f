/*
 * Code-behind for a CWindow subclass; everything it shows is declared in the paired XAML file.
 */
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.BorrowSecuChannel.Views
{
    /// <summary>
    /// IntentionExtendEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class IntentionExtendEntrustView : CWindow
    {
        public IntentionExtendEntrustView()
        {
            // Must run first, before any named element is touched.
            InitializeComponent();
        }
    }
}
