/*
 * Code-behind for the covered locking user control; the constructor just loads the control's XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Option.Views
{
    /// <summary>
    /// CoveredLockingView.xaml 的交互逻辑
    /// </summary>
    public partial class CoveredLockingView : UserControl
    {
        public CoveredLockingView()
        {
            this.InitializeComponent();
        }
    }
}
