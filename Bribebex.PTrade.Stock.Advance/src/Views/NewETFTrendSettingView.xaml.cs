/*
 * Window derived from CWindow that only loads its XAML-declared content and adds no behaviour.
 */
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// NewETFTrendSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class NewETFTrendSettingView : CWindow
    {
        public NewETFTrendSettingView()
        {
            // Creates the window's elements from XAML, so they exist before the window is shown.
            InitializeComponent();
        }
    }
}
