using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Option.Views
{
    /// <summary>
    /// The option order confirmation window; its data comes from OptionEntrustConfirmViewModel.
    /// </summary>
    public partial class OptionEntrustConfirmView : CWindow
    {
        public OptionEntrustConfirmView()
        {
            InitializeComponent();
        }
    }
}
