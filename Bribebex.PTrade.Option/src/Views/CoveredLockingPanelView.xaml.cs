/*
 * Code-behind for the covered locking panel user control; its constructor only loads the XAML
 * layout.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Option.Views
{
    /// <summary>
    /// CoveredLockingPanelView.xaml 的交互逻辑
    /// </summary>
    public partial class CoveredLockingPanelView : UserControl
    {
        public CoveredLockingPanelView()
        {
            this.InitializeComponent();
        }
    }
}
