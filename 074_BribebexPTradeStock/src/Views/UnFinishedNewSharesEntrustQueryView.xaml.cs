using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// 不中签新股
    /// </summary>
    public partial class UnFinishedNewSharesEntrustQueryView : UserControl
    {
        public UnFinishedNewSharesEntrustQueryView()
        {
            InitializeComponent();
        }
    }
}
