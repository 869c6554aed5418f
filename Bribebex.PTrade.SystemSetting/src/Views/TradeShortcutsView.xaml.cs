/*
 * UserControl code-behind whose only work is loading its paired XAML.
 */
namespace Bribebex.PTrade.SystemSetting.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// TradeShortcutsView.xaml 的交互逻辑
    /// </summary>
    public partial class TradeShortcutsView : UserControl
    {
        public TradeShortcutsView()
        {
            // Creates the markup's elements, so later constructor code can rely on them.
            InitializeComponent();
        }
    }
}
