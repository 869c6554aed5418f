/*
 * Code-behind for a user control that only loads its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// 上交所投票委托查询
    /// </summary>
    public partial class QuerySHVoteEntrustView : UserControl
    {
        public QuerySHVoteEntrustView()
        {
            // Builds the control's element tree from the XAML markup.
            InitializeComponent();
        }
    }
}
