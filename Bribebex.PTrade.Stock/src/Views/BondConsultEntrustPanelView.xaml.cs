/*
 * Code-behind that adds nothing beyond loading the control's XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// BondConsultEntrustPanelView.xaml 的交互逻辑
    /// </summary>
    public partial class BondConsultEntrustPanelView : UserControl
    {

        public BondConsultEntrustPanelView()
        {
            // Builds the elements declared in the markup; named fields stay null until this runs.
            InitializeComponent();
        }
    }
}
