/*
 * Code-behind for a UserControl whose content is declared entirely in XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.SystemSetting.Views
{
    /// <summary>
    /// TraderInfoSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class TraderInfoSettingView : UserControl
    {
        public TraderInfoSettingView()
        {
            // Named elements from the XAML are assigned here, not before.
            InitializeComponent();
        }
    }
}
