/*
 * Code-behind for a WPF UserControl that adds no logic beyond loading its markup.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// QueryBondRepoSZCbsBprBptView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryBondRepoSZCbsBprBptView : UserControl
    {
        public QueryBondRepoSZCbsBprBptView()
        {
            // Must run first in the constructor so that the XAML content and its bindings exist.
            InitializeComponent();
        }
    }
}
