/*
 * Window for the direct audit notice, derived from CWindow; its only code is a constructor that
 * builds the window from its XAML markup.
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
    
    
    public partial class DirectAuditNoticeView : CWindow
    {
        /// <summary>
        /// DirectAuditNoticeView
        /// </summary>
        public DirectAuditNoticeView()
        {
            // InitializeComponent loads the XAML layout; without this call none of the controls,
            // named elements or bindings declared there would exist.
            this.InitializeComponent();
        }
    }
}
