/*
 * Code-behind for a WPF user control whose only step is loading its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// 历史委托查询
    /// </summary>
    public partial class QuerySecuprtHisEntrustView : UserControl
    {
        public QuerySecuprtHisEntrustView()
        {
            // Builds the layout and assigns named elements to their fields.
            InitializeComponent();
        }
    }
}
