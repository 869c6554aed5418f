/*
 * Code-behind for a WPF UserControl; the constructor only calls InitializeComponent to create the
 * elements declared in markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PBOXFAST.ArbitrageTool.Views
{
    /// <summary>
    /// CrossFutureArbitrageView.xaml 的交互逻辑
    /// </summary>
    public partial class CrossFutureArbitrageView : UserControl
    {
        public CrossFutureArbitrageView()
        {
            InitializeComponent();
        }
    }
}
