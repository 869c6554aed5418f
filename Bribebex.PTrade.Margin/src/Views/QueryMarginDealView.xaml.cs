/*
 * Code-behind for a WPF user control whose visual layout comes from its paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// QueryMarginDealView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryMarginDealView : UserControl
    {
        public QueryMarginDealView()
        {
            // Loads that markup; named child elements exist only after this call.
            InitializeComponent();
        }
    }
}
