/*
 * Code-behind for a WPF user control whose constructor builds the control's content from its XAML
 * markup.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// QueryHisEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryFundHisEntrustView : UserControl
    {
        public QueryFundHisEntrustView()
        {
            InitializeComponent();
        }
    }
}
