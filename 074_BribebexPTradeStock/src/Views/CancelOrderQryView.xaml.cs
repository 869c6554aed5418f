using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// 新股申购撤销记录
    /// </summary>
    public partial class CancelOrderQryView : UserControl
    {
        public CancelOrderQryView()
        {
            InitializeComponent();
        }
    }
}
