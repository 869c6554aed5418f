/*
 * Code-behind for a UserControl with no logic of its own; the constructor just loads its XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// ETF自动套利
    /// </summary>
    public partial class ETFAutoArbitrageView : UserControl
    {
        /// <summary>
        /// 初始化ETF自动套利
        /// </summary>
        #region public ETFAutoArbitrageView()
        public ETFAutoArbitrageView()
        {
            // This method is generated from the XAML at build time.
            this.InitializeComponent();
        }
        #endregion
    }
}
