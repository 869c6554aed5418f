/*
 * WPF user control code-behind whose constructor only loads the control's paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// QueryMarginDebtsChangeView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryMarginDebtsChangeView : UserControl
    {
        public QueryMarginDebtsChangeView()
        {
            // Without this call the control shows no content.
            InitializeComponent();
        }
    }
}
