using System.Windows;
using Bribebex.WPF.Core.Common;
using Bribebex.WPF.Core.UI;
using Bribebex.WPF.Core.Models;
using Bribebex.WPF.Core.Models.Command;
using Bribebex.WPF.Core.Models.DataCenter;
using Bribebex.WPF.Core.Models.Message;
using Bribebex.WPF.Core.Services.Interface;
using Bribebex.WPF.Controls;
using System.Windows.Controls;
using Bribebex.WPF.Core.Views.KeyActions;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// BondRepoSHEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class BondRepoSHEntrustView : UserControl
    {

        #region Constructor

        /// <summary>
        /// Only loads the declared layout; any code that reaches named elements of this screen must
        /// come after InitializeComponent, or those fields are still null.
        /// </summary>
        public BondRepoSHEntrustView()
        {
            // Builds the visual tree from the markup, so it must stay the first statement of the
            // constructor.
            InitializeComponent();
        }

        #endregion
    }
}
