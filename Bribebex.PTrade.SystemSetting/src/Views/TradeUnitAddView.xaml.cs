/*
 * CWindow code-behind that adds no logic of its own beyond loading its XAML.
 */
using Bribebex.WPF.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.SystemSetting.Views
{
    /// <summary>
    /// TradeUnitAddView.xaml 的交互逻辑
    /// </summary>
    public partial class TradeUnitAddView : CWindow
    {
        public TradeUnitAddView()
        {
            // Builds the window content declared in the markup.
            InitializeComponent();
        }
    }
}
