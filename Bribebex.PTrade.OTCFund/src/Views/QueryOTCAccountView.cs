/*
 * WPF UserControl placed inside another element rather than opened as a window; its constructor
 * does nothing except build its XAML-declared layout.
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
    using DevExpress.Xpf.Grid;
    
    
    public partial class QueryOTCAccountView : System.Windows.Controls.UserControl
    {
        
        /// <summary>
        /// QueryOTCAccountView
        /// </summary>
        public QueryOTCAccountView()
        {
            // Loads the XAML markup; without this call the control would have no child elements,
            // names or bindings.
            this.InitializeComponent();
        }
    }
}
