/*
 * UserControl shell with no code beyond loading its XAML layout when it is constructed.
 */
namespace Bribebex.PTrade.OTCFund.Views
{
    using System.Windows.Controls;
    
    
    /// <summary>
    /// QueryOTCShareView
    /// </summary>
    public partial class QueryOTCShareView : System.Windows.Controls.UserControl
    {
        public QueryOTCShareView()
        {
            this.InitializeComponent();
        }
    }
}
