/*
 * User control whose code-behind does nothing beyond InitializeComponent. Its layout, data and
 * interaction are all defined by its XAML and the bindings there, not by code in this class.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.PTrade;
using Bribebex.WPF;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Core;
using QUABERIX.Common.Models;
using Bribebex.Core;
using Bribebex.PTrade.Quantization.Models;
using Newtonsoft.Json;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Quantization.Views
{
    public partial class NewStrategyShowView : UserControl
    {

        public NewStrategyShowView()
        {
            InitializeComponent();
        }
    }
}
