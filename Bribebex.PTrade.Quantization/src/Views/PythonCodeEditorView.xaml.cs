/*
 * Code-behind for the Python code editor user control. The constructor only calls
 * InitializeComponent to build the element tree declared in the paired XAML, and the class body
 * holds nothing else.
 */
using QUABERIX.Tool.CodeEditor;
using ICSharpCode.AvalonEdit;
using System.Windows.Controls;
using TORREBEX.Log;
using Bribebex.PTrade.Quantization.Properties;
using Bribebex.PTrade.Quantization.ViewModels;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// PythonCodeEditorView.xaml 的交互逻辑
    /// </summary>
    public partial class PythonCodeEditorView : UserControl
    {
      
        public PythonCodeEditorView()
        {
            InitializeComponent();
        }

     
    
    }
}
