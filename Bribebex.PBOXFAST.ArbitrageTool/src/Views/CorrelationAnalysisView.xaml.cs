/*
 * Code-behind for a WPF UserControl with no logic of its own beyond InitializeComponent, which
 * builds the XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PBOXFAST.ArbitrageTool.Views
{
    /// <summary>
    /// CorrelationAnalysisView.xaml 的交互逻辑
    /// </summary>
    public partial class CorrelationAnalysisView : UserControl
    {
        public CorrelationAnalysisView()
        {
            InitializeComponent();
        }
    }
}
