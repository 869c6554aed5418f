/*
 * Window derived from CWindow whose only code is a constructor that builds its content from the
 * XAML markup.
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
    
    
    public partial class OperatorSetView : CWindow
    {
        
        /// <summary>
        /// OperatorSetView
        /// </summary>
        public OperatorSetView()
        {
            // InitializeComponent creates the controls and bindings declared in XAML; without it
            // the window shows nothing.
            this.InitializeComponent();
        }
    }
}
