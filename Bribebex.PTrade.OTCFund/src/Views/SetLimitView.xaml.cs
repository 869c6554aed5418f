/*
 * Window code-behind built on CWindow; its sole constructor step loads the XAML that defines it.
 */
namespace Bribebex.PTrade.OTCFund.Views
{
    using System.Windows.Controls;
    
    
    /// <summary>
    /// SetLimitView
    /// </summary>
    public partial class SetLimitView : Bribebex.WPF.Controls.CWindow
    {
        public SetLimitView()
        {
            this.InitializeComponent();
        }
    }
}
