namespace Bribebex.PTrade.Swap.Views
{
    using System.Windows.Controls;


    /// <summary>
    /// ReturnSwapCodeQryView
    /// </summary>
    public partial class ReturnSwapCodeQryView : UserControl {

        public ReturnSwapCodeQryView() {
            InitializeComponent();
        }
    }
}
