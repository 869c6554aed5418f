/*
 * Code-behind for the pop-up text editor window, which derives from CWindow. Construction loads
 * the paired XAML through InitializeComponent and adds no further behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using QUABERIX.Tool.CodeEditor;
using Bribebex.WPF.Controls;
using ICSharpCode.AvalonEdit;
using Bribebex.WPF.Core;
using TORREBEX.Log;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// PopQuantizationTextEditorView.xaml 的交互逻辑
    /// </summary>
    public partial class PopQuantizationTextEditorView : CWindow
    {
        public PopQuantizationTextEditorView()
        {
            InitializeComponent();
        }
    }
}
