/*
 * Code-behind for a user control that just initializes its XAML-defined components and contributes
 * no behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using Bribebex.PTrade.Quantization.ViewModels;

namespace Bribebex.PTrade.Quantization.Views
{
    public partial class ZALBELIXWizardFactorView : System.Windows.Controls.UserControl
    {
        public ZALBELIXWizardFactorView()
        {
            InitializeComponent();
        }
    }
}
