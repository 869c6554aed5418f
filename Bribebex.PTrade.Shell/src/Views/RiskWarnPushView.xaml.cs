/*
 * Code-behind for a user control; its constructor only calls InitializeComponent to load the
 * markup-declared content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Shell.Views
{
    /// <summary>
    /// RiskWarnPushView.xaml 的交互逻辑
    /// </summary>
    public partial class RiskWarnPushView : UserControl
    {
        public RiskWarnPushView()
        {
            InitializeComponent();
        }
    }
}
