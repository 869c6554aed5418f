using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using PTrade.Tests.Menu;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    // 018's algo tools (the algo bar, north-east, day-trade, algo trade, algo-trade T+0 and T+0 tools),
    // their scheme lists and order dialogs are WPF plug-ins, which Mono cannot make: what of their
    // opening runs without WPF, from the shipped settings, on the user logged in with PTrade on
    // (their requests cast the user's API to PTradeApi).
    public class AlgoToolSettingsTests
    {
        private static Global Global => PTradeCore.CoreGlobal.Global;

        // Each tool's group service reads the algo settings as it starts (InitAlgoConfigInfo) to the
        // last of them, the advised authorised share; out of H5 mode the T+0 order takes the counter's
        // holdings. The ordinary and T+0 lists' build command opens the algo order, the north-east
        // list's the north-east order, each by the name it asks for.
        [Fact]
        public void TheAlgoToolsOpenPastEverySettingTheyRead()
        {
            var secu = LoginTests.LogInOnPTrade();
            var services = Run(secu, () => new[] { 202, 201, 175 }.Select(AlgoBarService.GetAlgoBarServiceInstance).Append(AlgoBarServiceHelper.Instance).ToList());

            Assert.All(services, s => Assert.Equal(1, s.AlgoConfigInfo.AuthBalancePercent));
            Assert.All(services, s => Assert.False(s.IsH5Mode));
            var t0 = services.Last();
            Assert.False(Run(secu, () => TradeDataTests.Query(() => secu.TradeData.QueryPositionInfo())).HasError);
            Assert.NotEmpty(secu.TradeData.GetPositionInfos(p => t0.AlgoConfigInfo.EnableStockType.Contains(p.StockType)));
            Assert.Equal(new[] { "Bribebex.PTrade.Stock.Advance.ViewModels.AlgoEntrustViewModel" }, Exports.ByContract["AlgoQueryScheme"]);
            Assert.Equal(new[] { "Bribebex.PTrade.Stock.Advance.ViewModels.AlgoEntrustNorthEastViewModel" }, Exports.ByContract["NortheastAlgoQueryScheme"]);
        }

        internal static T Run<T>(SecuUser secu, System.Func<T> job) => TradeDataTests.Run(() =>
        {
            var before = Global.SecuUser;
            Global.SecuUser = secu;
            try
            {
                return job();
            }
            finally
            {
                Global.SecuUser = before;
            }
        });
    }
}
