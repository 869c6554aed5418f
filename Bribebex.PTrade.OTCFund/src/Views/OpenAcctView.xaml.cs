/*
 * Window code-behind deriving from CWindow; construction just loads the XAML that defines its
 * content.
 */
namespace Bribebex.PTrade.OTCFund.Views
{
    using System.Windows.Controls;
    
    
    /// <summary>
    /// OpenAcctView
    /// </summary>
    public partial class OpenAcctView : Bribebex.WPF.Controls.CWindow
    {
        public OpenAcctView()
        {
            this.InitializeComponent();
        }
    }
}
