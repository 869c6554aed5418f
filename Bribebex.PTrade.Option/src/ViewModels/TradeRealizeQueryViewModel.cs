/*
 * Exports a non-shared paging view model of close-position rows; the empty constructor adds
 * nothing, so all paging behaviour comes from PagingViewModel.
 */
using System.ComponentModel.Composition;
using Bribebex.PTrade.Option.Models;
using Bribebex.WPF.Controls.Commoms;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Option.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared), Export("TradeRealizeQueryViewModel", typeof(IPlugin))]
    public class TradeRealizeQueryViewModel : PagingViewModel<OptionClosePositionViewModel>
    {
        public TradeRealizeQueryViewModel()
        {
        }
    }
}
