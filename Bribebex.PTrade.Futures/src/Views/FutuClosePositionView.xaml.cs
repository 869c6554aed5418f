using System.Windows.Controls;

namespace Bribebex.PTrade.Futures.Views
{
    /// <summary>
    /// 平仓
    /// </summary>
    public partial class FutuClosePositionView : UserControl
    {
        public FutuClosePositionView()
        {
            InitializeComponent();
        }
    }
}
