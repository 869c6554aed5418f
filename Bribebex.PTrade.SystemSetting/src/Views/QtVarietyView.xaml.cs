/*
 * CWindow code-behind; everything it displays is declared in the paired XAML.
 */
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.SystemSetting.Views
{
    /// <summary>
    /// QtVarietyView.xaml 的交互逻辑
    /// </summary>
    public partial class QtVarietyView : CWindow
    {
        public QtVarietyView()
        {
            // Must run first so that named elements are created.
            InitializeComponent();
        }
    }
}
