/*
 * Code-behind for a UserControl whose constructor only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// MajorShareholderPlanMgrView.xaml 的交互逻辑
    /// </summary>
    public partial class MajorShareholderPlanMgrView : UserControl
    {
        public MajorShareholderPlanMgrView()
        {
            // Without this call the control would render empty.
            this.InitializeComponent();
        }
    }
}
