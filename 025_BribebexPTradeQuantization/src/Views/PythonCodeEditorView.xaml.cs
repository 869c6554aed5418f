using QUABERIX.Tool.CodeEditor;
using ICSharpCode.AvalonEdit;
using System.Windows.Controls;
using TORREBEX.Log;
using Bribebex.PTrade.Quantization.Strategies;
using Bribebex.Core.Config;
using Bribebex.PTrade.Quantization.Properties;
using Bribebex.PTrade.Core.Config;
using Bribebex.Core.Config.PTradeConfigCommon;
using Bribebex.PTrade.Quantization.ViewModels;
using DevExpress.Xpf.Core;
using ModulusFE.StockChartX;
using Bribebex.PTrade.Core.Bases;
using Bribebex.PTrade.Core.Utils;
using DevExpress.Xpf.Editors;
using Bribebex.Core.Command;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// PythonCodeEditorView.xaml 的交互逻辑
    /// </summary>
    public partial class PythonCodeEditorView : UserControl
    {
      
        /// <summary>
        /// Python strategy editor view. Editor setup such as highlighting is not done here, so it
        /// must come from the XAML or bindings.
        /// </summary>
        public PythonCodeEditorView()
        {
            // Creates the named editor controls declared in the XAML.
            InitializeComponent();
        }

     
    
    }
}
