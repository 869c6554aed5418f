/*
 * Code-behind only: constructing this UserControl loads its XAML markup, which declares what the
 * control shows.
 */
namespace Bribebex.PTrade.OTCFund.Views
{
    using System.Windows.Controls;
    
    
    /// <summary>
    /// QueryOTCTransRelaView
    /// </summary>
    public partial class QueryOTCTransRelaView : System.Windows.Controls.UserControl
    {
        public QueryOTCTransRelaView()
        {
            this.InitializeComponent();
        }
    }
}
