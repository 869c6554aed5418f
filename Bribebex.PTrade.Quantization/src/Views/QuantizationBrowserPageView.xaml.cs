using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF;
using Bribebex.WPF.Core;
using Bribebex.Core;
namespace Bribebex.PTrade.Quantization.Views
{
    public partial class QuantizationBrowserPageView : UserControl
    {

        /// <summary>
        /// Hosts ZaldeTroBrowser for showing a web page.
        /// </summary>
        public QuantizationBrowserPageView()
        {
            InitializeComponent();
        }
    }
}
