/*
 * Queries the trading account's capital, then positions, then entrusts in turn, setting TipContent
 * before each awaited query.
 */
namespace Bribebex.PTrade.Stock.Advance.ViewModels {
    using Bribebex.PTrade.Core;
    using System.Threading.Tasks;
    using System.ComponentModel.Composition;
    using Bribebex.PBOXFAST.Infrastructure;
    
    
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin {
        
        /// <summary>
        /// Each query finishes before the next starts. If one throws, the later queries are
        /// skipped.
        /// </summary>
        private async Task QueryAccountDataAsync() {
            TipContent = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(128928);
            await SecuUser.TradeData.QueryCapitalInfo();
            TipContent = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(128962);
            await SecuUser.TradeData.QueryPositionInfo();
            TipContent = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(128996);
            await SecuUser.TradeData.QueryEntrustInfo();
        }
    }
}
