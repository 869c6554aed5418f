/*
 * Code-behind for the covered unlock user control; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Option.Views
{
    /// <summary>
    /// CoveredUnLockView.xaml 的交互逻辑
    /// </summary>
    public partial class CoveredUnLockView : UserControl
    {
        public CoveredUnLockView()
        {
            this.InitializeComponent();
        }
    }
}
