/*
 * Code-behind for a CWindow-based window with no logic beyond its XAML.
 */
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// ConvertibleAutoArbitrageExportView.xaml 的交互逻辑
    /// </summary>
    public partial class ConvertibleAutoArbitrageExportView : CWindow
    {
        public ConvertibleAutoArbitrageExportView()
        {
            // Builds the element tree from the XAML.
            InitializeComponent();
        }
    }
}
