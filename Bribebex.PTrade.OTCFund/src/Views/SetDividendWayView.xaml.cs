/*
 * CWindow-derived window whose constructor does nothing except load the content declared in its
 * XAML file.
 */
namespace Bribebex.PTrade.OTCFund.Views
{
    using System.Windows.Controls;
    
    
    /// <summary>
    /// SetDividendWayView
    /// </summary>
    public partial class SetDividendWayView : Bribebex.WPF.Controls.CWindow
    {
        public SetDividendWayView()
        {
            this.InitializeComponent();
        }
    }
}
