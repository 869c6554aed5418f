/*
 * Gives the day-trade strategy view model async helpers for querying strategy info, refreshing and
 * initializing, each awaiting a single call.
 */
using Newtonsoft.Json;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class DayTradeStrategyViewModel : ToolPlugin
    {
        private async Task<Reply<StrategyInfoQryResponse>> QueryStrategyInfoAsync(StrategyInfoQryRequest request)
        {
            // The request goes straight to the SecuUser API and its reply is returned unchanged.
            return await SecuUser.Api.StrategyInfoQry(request);
        }

        private async Task RefreshAsync()
        {
            await RefreshAfterSchemeSync();
        }

        private async Task InitializeAsync()
        {
            await Init();
            // This runs only after Init finishes without throwing, so a failed Init leaves
            // IsInited unchanged.
            IsInited = true;
        }
    }
}
