namespace Bribebex.PTrade.Swap.Views
{
    using System.Windows.Controls;


    /// <summary>
    /// ReturnSwapDealQryView
    /// </summary>
    public partial class ReturnSwapDealQryView : UserControl {

        public ReturnSwapDealQryView() {
            InitializeComponent();
        }
    }
}
