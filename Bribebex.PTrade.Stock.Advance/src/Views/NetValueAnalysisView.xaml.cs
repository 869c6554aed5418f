/*
 * WPF user control with no code-behind logic; everything it shows comes from its XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// NetValueAnalysisView.xaml 的交互逻辑
    /// </summary>
    public partial class NetValueAnalysisView : UserControl
    {
        public NetValueAnalysisView()
        {
            // Builds the control's visual tree from the compiled XAML before the control is
            // displayed.
            InitializeComponent();
        }
    }
}
