using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// AlgoOpenSetView.xaml 的交互逻辑
    /// </summary>
    public partial class AlgoOpenSetView : CWindow
    {
        public AlgoOpenSetView()
        {
            InitializeComponent();
        }
    }
}
