/*
 * Code-behind for a WPF UserControl whose whole content is declared in its paired XAML markup.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.BorrowSecuChannel.Views
{
    /// <summary>
    /// QueryIntentionDealView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryIntentionDealView : UserControl
    {
        public QueryIntentionDealView()
        {
            // Instantiates the elements that markup declares.
            InitializeComponent();
        }
    }
}
