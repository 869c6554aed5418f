using System.Collections.Generic;
using Bribebex.PTrade.Stock.Advance;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;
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
        public void TheConditionSheetIsSavedAndLoadedThroughTheLoggedInUsersTradeApi()
        {
            var secu = LoginTests.LogIn();
            // The service takes the program's securities user, which the login set (other tests replace it).
            PTradeCore.CoreGlobal.Global.SecuUser = secu;

            // Longer than one chunk of the save and of the load (30000 characters each).
            var sheet = "[" + new string('1', 40000) + "]";
            var saved = TradeDataTests.Run(() => TradeDataTests.Answer(MultiStrategyTradeService.SetAsync(new MultiStrategyDataSetRequest(secu) { MultiStrategyDataType = '1', MultiStrategyData = sheet })));
            var loaded = TradeDataTests.Run(() => TradeDataTests.Answer(MultiStrategyTradeService.QueryAsync(new MultiStrategyDataQryRequest(secu) { MultiStrategyDataType = '1' })));

            Assert.False(saved.HasError, saved.ErrorInfo);
            Assert.False(loaded.HasError, loaded.ErrorInfo);
            Assert.Equal(sheet, loaded.Response.MultiStrategyData);
        }

        [Fact]
        public void TheSheetsFillPriceIsWeightedByTheFilledAmount()
        {
            var info = new MultiStrategyTradeInfo();
            info.UpdateBusinessData(new List<EntrustQryResponse>
            {
                new EntrustQryResponse { BusinessAmount = 100, BusinessPrice = 10.1 },
                new EntrustQryResponse { BusinessAmount = 300, BusinessPrice = 10.2 },
                new EntrustQryResponse(),
            });

            // 100 at 10.1 and 300 at 10.2; the unfilled order adds nothing.
            Assert.Equal(400, info.BusinessAmount);
            Assert.Equal(10.175, info.BusinessPrice);
        }
    }
}
