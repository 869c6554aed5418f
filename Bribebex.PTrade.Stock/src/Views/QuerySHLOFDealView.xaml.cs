/*
 * Code-behind that only builds this user control's layout from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// 上交所LOF基金成交查询
    /// </summary>
    public partial class QuerySHLOFDealView : UserControl
    {
        public QuerySHLOFDealView()
        {
            // Loads the markup and connects its named elements to fields.
            InitializeComponent();
        }
    }
}
