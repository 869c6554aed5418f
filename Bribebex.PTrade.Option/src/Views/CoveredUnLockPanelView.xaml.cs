/*
 * Code-behind for the covered unlock panel user control; its constructor only loads the XAML
 * layout.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Option.Views
{
    /// <summary>
    /// CoveredUnLockPanelView.xaml 的交互逻辑
    /// </summary>
    public partial class CoveredUnLockPanelView : UserControl
    {
        public CoveredUnLockPanelView()
        {
            this.InitializeComponent();
        }
    }
}
