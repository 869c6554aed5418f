/*
 * Code-behind for a user control with no logic of its own; the constructor loads its XAML and
 * nothing else.
 */
using System.Windows;
using Bribebex.WPF.Controls;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// BondRepoSZEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class BondRepoSZEntrustView : UserControl
    {

        #region Constructor

        public BondRepoSZEntrustView()
        {
            // Loads the compiled markup; any code added later that touches named elements must
            // follow this call.
            InitializeComponent();
        }

        #endregion
    }
}
