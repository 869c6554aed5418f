/*
 * Code-behind for a user control that only calls InitializeComponent, so its layout and bindings
 * live entirely in markup.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using Bribebex.PTrade.Quantization.ViewModels;

namespace Bribebex.PTrade.Quantization.Views
{
    public partial class ZALBELIXStrategyPoolView : System.Windows.Controls.UserControl
    {
        public ZALBELIXStrategyPoolView()
        {
            InitializeComponent();
        }
    }
}
