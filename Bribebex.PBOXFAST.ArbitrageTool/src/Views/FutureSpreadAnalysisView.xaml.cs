using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PBOXFAST.ArbitrageTool.Views
{
    /// <summary>
    /// FutureSpreadAnalysisView.xaml 的交互逻辑
    /// </summary>
    public partial class FutureSpreadAnalysisView : UserControl
    {
        /// <summary>
        /// Code-behind only; all content comes from the XAML.
        /// </summary>
        public FutureSpreadAnalysisView()
        {
            InitializeComponent();
        }
    }
}
