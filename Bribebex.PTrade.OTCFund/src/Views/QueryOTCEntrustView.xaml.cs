/*
 * UserControl code-behind; InitializeComponent loads the paired XAML, without which the control
 * would render empty.
 */
namespace Bribebex.PTrade.OTCFund.Views
{
    using System.Windows.Controls;
    
    
    /// <summary>
    /// QueryOTCEntrustView
    /// </summary>
    public partial class QueryOTCEntrustView : System.Windows.Controls.UserControl
    {
        public QueryOTCEntrustView()
        {
            this.InitializeComponent();
        }
    }
}
