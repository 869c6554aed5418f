/*
 * Code-behind for a user control whose only work is loading its XAML. The element tree, bindings
 * and any commands for this view are declared in that markup rather than here.
 */
using System.Windows;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Document;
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
    /// 잚꼇쀼딧謹욜쫙
    /// </summary>
    public partial class ZALBELIXHisBackTestView : UserControl
    {
        public ZALBELIXHisBackTestView()
        {
            // Builds the control from its XAML; named elements declared there can be used only
            // after this call returns.
            InitializeComponent();
        }
    }
}
