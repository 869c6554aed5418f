/*
 * UserControl code-behind whose only work is calling InitializeComponent to build the tree
 * described in XAML.
 */
namespace Bribebex.PTrade.OTCFund.Views
{
    using System.Windows.Controls;
    
    
    /// <summary>
    /// QueryOTCHisEntrustView
    /// </summary>
    public partial class QueryOTCHisEntrustView : System.Windows.Controls.UserControl
    {
        public QueryOTCHisEntrustView()
        {
            this.InitializeComponent();
        }
    }
}
