/*
 * Window for the limit notice, derived from CWindow; all of its content and behaviour come from
 * the XAML markup loaded in the constructor.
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
    using DevExpress.Xpf.Grid;
    
    
    public partial class LimitNoticeView : CWindow
    {
        /// <summary>
        /// LimitNoticeView
        /// </summary>
        public LimitNoticeView()
        {
            // Must stay in the constructor so the markup-declared controls and bindings are
            // created before the window is shown.
            this.InitializeComponent();
        }
    }
}
