/*
 * Partial user control class that holds no logic; the constructor only loads its XAML, which
 * defines the view's content and bindings.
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
    /// 잚꼇딧痰넋욜쫙
    /// </summary>
    public partial class ZALBELIXHisStockPoolView : UserControl
    {
        public ZALBELIXHisStockPoolView()
        {
            // Loads the XAML content; anything added to this constructor that touches named
            // elements must come after this line.
            InitializeComponent();
        }
    }
}
