/*
 * User control code-behind whose only work is loading the paired XAML markup.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// QueryNightEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryNightEntrustView : UserControl
    {
        public QueryNightEntrustView()
        {
            // Loads the markup; without it the control shows nothing.
            InitializeComponent();
        }
    }
}
