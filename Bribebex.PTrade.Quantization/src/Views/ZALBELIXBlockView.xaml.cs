/*
 * Partial user control class with no logic beyond loading its XAML, so what this view shows and
 * binds is defined in that markup.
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
    /// 관욤친곬쫙
    /// </summary>
    public partial class ZALBELIXBlockView : UserControl
    {
        public ZALBELIXBlockView()
        {
            // This call builds the control's content from the XAML; without it the control renders
            // empty and its named element fields stay null.
            InitializeComponent();
        }
    }
}
