/*
 * UserControl whose layout lives entirely in its paired XAML file.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.SystemSetting.Views
{
    /// <summary>
    /// StockClearView.xaml 的交互逻辑
    /// </summary>
    public partial class StockClearView : UserControl
    {
        public StockClearView()
        {
            // Parses the markup, so code touching named elements must come after this call.
            InitializeComponent();
        }
    }
}
