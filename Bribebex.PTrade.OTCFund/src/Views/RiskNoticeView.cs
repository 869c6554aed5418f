/*
 * Window for the risk notice, derived from CWindow; its only code is a constructor that builds the
 * window from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.OTCFund.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    
    
    public partial class RiskNoticeView : CWindow
    {
        /// <summary>
        /// RiskNoticeView
        /// </summary>
        public RiskNoticeView()
        {
            // Loads the XAML layout; without it the window would have no controls, named elements
            // or bindings.
            this.InitializeComponent();
        }
    }
}
