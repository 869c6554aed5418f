/*
 * Code-behind for a WPF user control whose only logic is loading its XAML layout.
 */
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.SystemSetting.Views
{
    /// <summary>
    /// AIToolSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class AIToolSettingView : UserControl
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AIToolSettingView()
        {
            // Creates the elements declared in the XAML markup.
            this.InitializeComponent();
        }
    }
}
