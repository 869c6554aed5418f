/*
 * Window code-behind; everything visible and interactive is declared in its XAML.
 */
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// SmartAlgoBasketSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class SmartAlgoBasketSettingView : CWindow
    {
        public SmartAlgoBasketSettingView()
        {
            // Builds the window's content; must precede any access to named elements.
            InitializeComponent();
        }
    }
}
