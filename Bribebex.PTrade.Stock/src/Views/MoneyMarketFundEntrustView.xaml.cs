/*
 * Code-behind whose only work is the standard constructor that loads the XAML-defined content of
 * this user control.
 */
using System.Windows.Markup;
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// MoneyMarketFundEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class MoneyMarketFundEntrustView : UserControl
    {
        #region Ctor

        public MoneyMarketFundEntrustView()
        {
            // Keep this first in the constructor so the markup's elements exist before anything
            // else uses them.
            InitializeComponent();
        }
        #endregion
    }
}
