/*
 * Registers a separate screen that reuses the algo-trade screen unchanged except for its group id,
 * 201 instead of 202, which the base constructor picks up through the virtual override.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using System.Net.Http;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("AlgoTradeT0ViewModel", typeof(IScreen))]
    public class AlgoTradeT0ViewModel : AlgoTradeViewModel
    {
        protected override int groupId => 201;

        public AlgoTradeT0ViewModel()
        {

        }
    }
}
