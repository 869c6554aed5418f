/*
 * Builds the quota-distribution menu view in the same way: a fresh QuotaDistributionViewModel
 * becomes its DataContext, and OnOpened runs on load.
 */
using TORREBEX.WPF.Controls;
using Bribebex.PTrade.Menu.DayTrade.ViewModels;
using System.Windows.Controls;
using System.ComponentModel.Composition;

namespace Bribebex.PTrade.Menu.DayTrade.Views
{
    /// <summary>
    ///    QuotaDistributionView.xaml 的交互逻辑
    /// </summary>
    public partial class QuotaDistributionView : HsMenuBase
    {
        public QuotaDistributionView()
            : base()
        {
            InitializeComponent();

            var viewModel = new QuotaDistributionViewModel();
            base.DataContext = viewModel;

            // The lambda captures the local viewModel, so OnOpened reaches this instance even if
            // DataContext is replaced later.
            this.Loaded += (s, e) => { viewModel.OnOpened(); };

        }
    }
}
