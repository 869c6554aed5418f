/*
 * Code-behind for a UserControl whose content and layout come entirely from its paired XAML
 * markup.
 */
namespace Bribebex.PTrade.OTCFund.Views
{
    using System.Windows.Controls;
    
    
    /// <summary>
    /// OTCFundView
    /// </summary>
    public partial class OTCFundView : System.Windows.Controls.UserControl
    {
        public OTCFundView()
        {
            this.InitializeComponent();
        }
    }
}
