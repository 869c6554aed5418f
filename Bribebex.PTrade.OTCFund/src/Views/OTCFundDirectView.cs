/*
 * WPF UserControl, not a window, so it is placed inside another element; the constructor only
 * builds its XAML-declared content.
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
    
    
    public partial class OTCFundDirectView : System.Windows.Controls.UserControl
    {
        
        /// <summary>
        /// OTCFundDirectView
        /// </summary>
        public OTCFundDirectView()
        {
            // Loads the XAML layout; without it the control would have no child elements or
            // bindings.
            this.InitializeComponent();
        }
    }
}
