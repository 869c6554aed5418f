/*
 * Code-behind for the futures and options entrust user control; its constructor loads the XAML
 * layout and does nothing else.
 */
using System.Windows;
using System.Windows.Controls;

using Bribebex.Core;
using DevExpress.Xpf.Bars;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// 期货及期权委托界面
    /// </summary>
    public partial class QuantizationTradeFutureEntrustView : UserControl
    {
        /// <summary>
        /// 初始化对象
        /// </summary>
        public QuantizationTradeFutureEntrustView()
        {
            // Builds the XAML element tree; named controls are unset before this call.
            this.InitializeComponent();
        }
    }
}
