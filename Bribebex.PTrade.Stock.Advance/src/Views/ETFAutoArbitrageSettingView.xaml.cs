/*
 * Code-behind for a CWindow that adds no logic of its own beyond loading its XAML.
 */
using System.Windows;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// ETF自动套利设置窗口
    /// </summary>
    public partial class ETFAutoArbitrageSettingView : CWindow
    {
        /// <summary>
        /// 初始化ETF自动套利设置窗口
        /// </summary>
        public ETFAutoArbitrageSettingView()
        {
            // Builds the content declared in the markup.
            this.InitializeComponent();
        }
    }
}
