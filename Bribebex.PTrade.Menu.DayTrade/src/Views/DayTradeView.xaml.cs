/*
 * Builds the day-trade menu view. It binds the view to a new view model of its own and runs that
 * model's opening step when the view loads.
 */
using TORREBEX.WPF.Controls;
using Bribebex.PTrade.Menu.DayTrade.ViewModels;
using System.Windows.Controls;
using System.ComponentModel.Composition;

namespace Bribebex.PTrade.Menu.DayTrade.Views
{
    /// <summary>
    ///    DayTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class DayTradeView : HsMenuBase
    {
        public DayTradeView()
            : base()
        {
            InitializeComponent();

            var viewModel = new DayTradeViewModel();
            base.DataContext = viewModel;

            // WPF can raise Loaded again when the view re-enters the visual tree, which reruns
            // OnOpened.
            this.Loaded += (s, e) => { viewModel.OnOpened(); };

        }
    }
}
