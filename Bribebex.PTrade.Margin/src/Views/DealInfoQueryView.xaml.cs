using System.Windows.Controls;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// 融资融券-当日成交
    /// </summary>
    public partial class DealInfoQueryView : UserControl
    {
        public DealInfoQueryView()
        {
            InitializeComponent();
        }
    }
}
