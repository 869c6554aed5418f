/*
 * Code-behind for a CWindow whose constructor only loads the companion XAML markup.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// ETF自动套利添加代码窗口
    /// </summary>
    public partial class ETFAutoArbitrageAddCodeView : CWindow
    {
        /// <summary>
        /// 初始化ETF自动套利添加代码窗口
        /// </summary>
        public ETFAutoArbitrageAddCodeView()
        {
            // Loads the XAML-defined tree; named elements stay null until this returns.
            this.InitializeComponent();
        }
    }
}
