using System.Windows.Controls;

namespace Bribebex.PTrade.Account.Views
{
    /// <summary>
    /// 转托管
    /// </summary>
    public partial class CustodyTransferView : UserControl
    {
        public CustodyTransferView()
        {
            InitializeComponent();
        }
    }
}
