using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Bribebex.WPF.Controls;
using Bribebex.PTrade.Quantization.Strategies;
using System.Media;
using Bribebex.WPF.Core;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;
using Bribebex.PTrade.Core.Config;
using QUABERIX.Common.Models;
using Bribebex.Core.Enums;
using Bribebex.PTrade.Quantization.ViewModels;
using QUABERIX.Tool.CodeEditor;
using Bribebex.Core.Config;
using Bribebex.Core.Quote;
using Bribebex.Core.Trade;
using Bribebex.Core.Utils.EventAggregation;
using Bribebex.PTrade.Core.Events;
using TORREBEX.Log;
using Bribebex.PTrade.Quantization.Properties;
using Bribebex.Core.Utils.Extensions;
using Bribebex.PTrade.Core.Utils;
using Bribebex.Core.Command;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// PythonStrategyView.xaml 的交互逻辑
    /// </summary>
    public partial class PythonStrategyView : UserControl
    {
        /// <summary>
        /// Strategy view with file tree and trade log. Only the markup is loaded here.
        /// </summary>
        public PythonStrategyView()
        {
            // Named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
