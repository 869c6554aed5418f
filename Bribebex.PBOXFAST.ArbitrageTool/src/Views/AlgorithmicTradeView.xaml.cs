/*
 * Code-behind for a WPF UserControl whose constructor only calls InitializeComponent, which loads
 * the markup-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PBOXFAST.ArbitrageTool.Views
{
    /// <summary>
    /// AlgorithmicTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class AlgorithmicTradeView : UserControl
    {
        public AlgorithmicTradeView()
        {
            InitializeComponent();
        }
    }
}
