/*
 * Code-behind for a UserControl with no logic beyond its XAML markup.
 */
namespace Bribebex.PTrade.SystemSetting.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// StockSoundSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class StockSoundSettingView : UserControl
    {
        public StockSoundSettingView()
        {
            // Constructor code added below must follow this call if it uses named elements.
            InitializeComponent();
        }
    }
}
