/*
 * WPF UserControl hosted inside another element rather than opened as a window; its constructor
 * only builds the content declared in its XAML.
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
    
    
    public partial class OperatorMngView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// OperatorMngView
        /// </summary>
        public OperatorMngView()
        {
            // Loads the XAML markup; removing the call leaves the control empty and its named
            // elements null.
            this.InitializeComponent();
        }
    }
}
