/*
 * Code-behind for a CWindow subclass whose constructor only calls InitializeComponent, so all
 * content and behaviour come from the XAML markup.
 */
using Bribebex.PTrade;
using Bribebex.WPF.Controls;
using System.Windows;
using System.Windows.Controls;
using Bribebex.PTrade.Core;
using Bribebex.WPF;
using Bribebex.Core;

namespace Bribebex.PTrade.Quantization.Views
{
    public partial class AddQuantizationTradePTView : CWindow
    {



        public AddQuantizationTradePTView()
        {
            InitializeComponent();
        }

    }
}
