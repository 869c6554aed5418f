using Bribebex.PTrade.Stock.Advance;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    // The multi-strategy screen (MultiStrategyTradeViewModel, a WPF plug-in) saves its condition
    // sheets and templates through MultiStrategyTradeService, over the logged-in user's trade API
    // (UFTApi, which sends them as PTradeApi does).
    public class MultiStrategyTradeServiceTests
    {
        [Fact]
        public void TheConditionSheetIsSavedThroughTheLoggedInUsersTradeApi()
        {
            var secu = LoginTests.LogIn();
            // The service takes the program's securities user, which the login set (other tests replace it).
            PTradeCore.CoreGlobal.Global.SecuUser = secu;

            var saved = TradeDataTests.Run(() => TradeDataTests.Answer(MultiStrategyTradeService.SetAsync(new MultiStrategyDataSetRequest(secu) { MultiStrategyDataType = '1', MultiStrategyData = "[]" })));

            Assert.False(saved.HasError, saved.ErrorInfo);
        }
    }
}
