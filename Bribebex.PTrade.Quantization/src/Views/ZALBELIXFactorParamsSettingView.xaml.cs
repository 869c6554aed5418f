/*
 * Partial class based on CWindow with no code of its own beyond loading its XAML content in the
 * constructor.
 */
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using System.Windows.Controls;
using Bribebex.WPF.Controls;
using Bribebex.PTrade.Quantization.ViewModels;
using Bribebex.PTrade.Quantization.Models;

namespace Bribebex.PTrade.Quantization.Views
{
    public partial class ZALBELIXFactorParamsSettingView : CWindow
    {
        public ZALBELIXFactorParamsSettingView()
        {
            InitializeComponent();
        }
    }
}
