using System.Windows.Markup;
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Core.Common;
using Bribebex.WPF.Core.Models;
using Bribebex.WPF.Core.Models.Command;
using Bribebex.WPF.Core.Models.DataCenter;
using Bribebex.WPF.Core.UI;
using Bribebex.WPF.Core.Views.KeyActions;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// MoneyMarketFundEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class MoneyMarketFundEntrustView : UserControl
    {
        #region Ctor

        /// <summary>
        /// Only loads the declared layout; code that reaches named elements of this screen must run
        /// after InitializeComponent, since those fields are null before it.
        /// </summary>
        public MoneyMarketFundEntrustView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
