using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// MarginQuoteView.xaml 的交互逻辑
    /// </summary>
    public partial class MarginQuoteView : UserControl
    {
        /// <summary>
        /// 初始化<see cref="MarginQuoteView"/>类的新实例。
        /// </summary>
        public MarginQuoteView()
        {
            // Loads the paired XAML, which currently defines only an empty grid with no named
            // elements.
            InitializeComponent();
        }
    }
}
