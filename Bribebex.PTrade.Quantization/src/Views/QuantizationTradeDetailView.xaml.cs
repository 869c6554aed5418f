/*
 * Code-behind for a UserControl with no logic of its own beyond building its XAML.
 */
using QUABERIX.Core;
using QUABERIX.Tool.CodeEditor;
using Bribebex.WPF.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;


namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// QuantizationTradeDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class QuantizationTradeDetailView : UserControl
    {
        public QuantizationTradeDetailView()
        {
            // Must run before any element named in the markup is used, since those fields stay
            // null until then.
            InitializeComponent();
        }
    }
}
