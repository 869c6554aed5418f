/*
 * Partial user control class with no behaviour of its own; the constructor loads the XAML that
 * defines this view's content and bindings.
 */
using System.Windows;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using System.Windows.Controls;
using QUABERIX.Tool.CodeEditor.Controls;
using System.Windows.Controls.Primitives;
using DevExpress.Xpf.Grid;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PTrade.Quantization.ViewModels;
using Newtonsoft.Json.Linq;
using QRCoder;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using CsvHelper.Configuration;
using CsvHelper;
using DevExpress.Xpf.Charts;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// 잚꼇厘낮횡포욜쫙
    /// </summary>
    public partial class ZALBELIXIndexMarketView : UserControl
    {
        public ZALBELIXIndexMarketView()
        {
            // Builds the element tree from the XAML; until it returns, every named element field
            // of this control is null.
            InitializeComponent();
        }
    }
}
