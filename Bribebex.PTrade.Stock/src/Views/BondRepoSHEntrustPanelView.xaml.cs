/*
 * Code-behind for a user control; its constructor only loads the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// 沪市竞价面板 BondRepoSHEntrustPanelView.xaml 的交互逻辑
    /// </summary>
    public partial class BondRepoSHEntrustPanelView : UserControl
    {

        public BondRepoSHEntrustPanelView()
        {
            // Creates the markup's element tree and assigns its named fields.
            InitializeComponent();
        }
    }
}
