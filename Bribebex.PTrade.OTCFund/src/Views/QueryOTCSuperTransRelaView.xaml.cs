/*
 * UserControl code-behind; the constructor must call InitializeComponent, or none of the
 * XAML-declared elements get created.
 */
namespace Bribebex.PTrade.OTCFund.Views
{
    using System.Windows.Controls;
    
    
    /// <summary>
    /// QueryOTCSuperTransRelaView
    /// </summary>
    public partial class QueryOTCSuperTransRelaView : System.Windows.Controls.UserControl
    {
        public QueryOTCSuperTransRelaView()
        {
            this.InitializeComponent();
        }
    }
}
