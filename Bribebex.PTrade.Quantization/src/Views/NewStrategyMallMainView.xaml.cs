/*
 * User control whose code-behind only loads its XAML-defined content through InitializeComponent.
 * No handlers, fields or state are declared here, so its behaviour comes from the markup and
 * whatever it is bound to.
 */
using System.Windows;
using System.Windows.Controls;
using QUABERIX.Component.Quote;
using Bribebex.PTrade;
using Bribebex.WPF;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Core;
using Bribebex.Core;
using QUABERIX.Common.Models;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Newtonsoft.Json;
using Bribebex.PTrade.Quantization.Models;
using Newtonsoft.Json.Linq;
using TORREBEX.Log;

namespace Bribebex.PTrade.Quantization.Views
{
    public partial class NewStrategyMallMainView : UserControl
    {
        public NewStrategyMallMainView()
        {
            InitializeComponent();
        }
    }

}
