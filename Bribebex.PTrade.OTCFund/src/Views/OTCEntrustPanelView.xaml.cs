/*
 * UserControl code-behind that adds no logic; its constructor only loads the element tree declared
 * in XAML.
 */
namespace Bribebex.PTrade.OTCFund.Views
{
    using System.Windows.Controls;
    
    
    /// <summary>
    /// OTCEntrustPanelView
    /// </summary>
    public partial class OTCEntrustPanelView : System.Windows.Controls.UserControl
    {
        public OTCEntrustPanelView()
        {
            this.InitializeComponent();
        }
    }
}
