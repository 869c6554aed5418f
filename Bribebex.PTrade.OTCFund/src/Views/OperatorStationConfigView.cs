/*
 * Window derived from CWindow; the constructor is its only code and does nothing except build the
 * layout declared in its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.OTCFund.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using Bribebex.WPF.Controls;
    
    
    public partial class OperatorStationConfigView : CWindow
    {
        
        /// <summary>
        /// OperatorStationConfigView
        /// </summary>
        public OperatorStationConfigView()
        {
            // Loads the XAML layout; skipping this call would leave the window with no controls or
            // bindings.
            this.InitializeComponent();
        }
    }
}
