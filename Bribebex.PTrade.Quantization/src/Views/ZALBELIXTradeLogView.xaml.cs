/*
 * Code-behind for a user control whose constructor builds the markup-declared content and adds
 * nothing else.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.PTrade.Quantization.ViewModels;

namespace Bribebex.PTrade.Quantization.Views
{
    public partial class ZALBELIXTradeLogView : System.Windows.Controls.UserControl
    {
        public ZALBELIXTradeLogView()
        {
            this.InitializeComponent();
        }
    }
}
