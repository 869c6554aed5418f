/*
 * Code-behind for a user control that only loads its XAML in the constructor. All of this view's
 * layout and bindings are declared in that markup.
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
    /// 잚꼇廩驕홍蠟욜쫙
    /// </summary>
    public partial class ZALBELIXIndexBlockView : UserControl
    {
        public ZALBELIXIndexBlockView()
        {
            // Creates the named elements from the XAML; code that uses them belongs after this
            // call.
            InitializeComponent();
        }
    }
}
