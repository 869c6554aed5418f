/*
 * Sends a strategy scheme entrust request through the current securities user's trade API and
 * returns the API's reply once the call completes.
 */
using System;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class SmartAlgoEntrustViewModel
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private async Task<Bribebex.TradeApi.Reply<StrategySchemeEntrustResponse>> SendStrategySchemeEntrust(StrategySchemeEntrustRequest request)
        {
            // Awaiting unwraps the API task, so callers receive the Reply itself.
            return await SecuUser.Api.StrategySchemeEntrust(request);
        }
    }
}
