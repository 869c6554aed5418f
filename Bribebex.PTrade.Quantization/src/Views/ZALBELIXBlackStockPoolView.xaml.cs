/*
 * Code-behind for a WPF user control that adds no behaviour of its own. Its layout, named elements
 * and bindings come from the XAML, which the constructor loads. The generated half of this partial
 * class supplies InitializeComponent.
 */
using CsvHelper;
using CsvHelper.Configuration;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Grid;
using QUABERIX.Tool.CodeEditor.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using QRCoder;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PTrade.Quantization.ViewModels;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using Control = System.Windows.Controls.Control;
using DataFormats = System.Windows.DataFormats;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// 傑痰꿜속
    /// </summary>
    public partial class ZALBELIXBlackStockPoolView : UserControl
    {
        public ZALBELIXBlackStockPoolView()
        {
            // InitializeComponent has to run first, because it builds the element tree from the
            // XAML and every named element field stays null until it returns.
            InitializeComponent();
        }
    }
}
