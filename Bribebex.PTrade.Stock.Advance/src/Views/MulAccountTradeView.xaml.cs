namespace Bribebex.PTrade.Stock.Advance.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// MulAccountTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class MulAccountTradeView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MulAccountTradeView" /> class.
        /// </summary>
        public MulAccountTradeView()
        {
            // Builds the visual tree from MulAccountTradeView.xaml, so any code added here must
            // come after this call.
            InitializeComponent();
        }
    }
}
