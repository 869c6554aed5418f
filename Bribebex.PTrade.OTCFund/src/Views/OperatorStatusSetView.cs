/*
 * Window derived from CWindow whose only code is a constructor that builds the content declared in
 * its XAML markup.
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
    
    
    public partial class OperatorStatusSetView : CWindow
    {
        
        /// <summary>
        /// OperatorStatusSetView
        /// </summary>
        public OperatorStatusSetView()
        {
            // InitializeComponent creates every markup-declared control and binding; it must run
            // before the window is used.
            this.InitializeComponent();
        }
    }
}
