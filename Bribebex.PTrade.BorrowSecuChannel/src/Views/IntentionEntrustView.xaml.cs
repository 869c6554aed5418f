/*
 * Code-behind for a CWindow subclass whose content comes only from its paired XAML.
 */
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.BorrowSecuChannel.Views
{
    /// <summary>
    /// IntentionEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class IntentionEntrustView : CWindow
    {
        public IntentionEntrustView()
        {
            // Builds the element tree declared in that markup.
            InitializeComponent();
        }
	}
}
