/*
 * User control whose constructor only calls InitializeComponent, so everything it shows and does
 * is declared in its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using QUABERIX.Common.Models;
using Bribebex.Core;
using DevExpress.Xpf.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
    public partial class QuantizationSeePageView : UserControl
    {

        public QuantizationSeePageView()
        {
            InitializeComponent();
        }
    }

}
