using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// MarginQuoteAdjustView.xaml 的交互逻辑
    /// </summary>
    public partial class MarginQuoteAdjustView : UserControl
    {
        /// <summary>
        /// 初始化<see cref="MarginQuoteAdjustView"/>类的新实例。
        /// </summary>
        public MarginQuoteAdjustView()
        {
            // Creates the named EntrustPropCBox selector from the XAML; touching it earlier would
            // find null.
            InitializeComponent();
        }
    }
}
