/*
 * Code-behind for a UserControl; the XAML half of this partial class supplies InitializeComponent
 * and the content.
 */
namespace Bribebex.PTrade.OTCFund.Views
{
    using System.Windows.Controls;
    
    
    /// <summary>
    /// QueryOTCProdCodeView
    /// </summary>
    public partial class QueryOTCProdCodeView : System.Windows.Controls.UserControl
    {
        public QueryOTCProdCodeView()
        {
            this.InitializeComponent();
        }
    }
}
