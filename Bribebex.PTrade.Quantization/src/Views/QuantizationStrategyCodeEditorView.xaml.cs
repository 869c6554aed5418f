/*
 * Code-behind for the strategy code editor window; it subclasses CWindow, and its constructor only
 * loads the XAML layout with no editing logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

using Bribebex.WPF.Controls;
using DevExpress.Xpf.Editors.Settings;

using ICSharpCode.AvalonEdit.CodeCompletion;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// 策略代码编辑器
    /// </summary>
    public partial class QuantizationStrategyCodeEditorView : CWindow
    {
        /// <summary>
        /// 策略编辑器
        /// </summary>
        public QuantizationStrategyCodeEditorView()
        {
            // Loads the markup; the editor controls exist only after this call.
            this.InitializeComponent();
        }
    }
}
