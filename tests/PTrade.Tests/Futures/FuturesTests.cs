using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Xunit;

namespace PTrade.Tests.Futures
{
    // The futures position tab reads the account's holds from its trade data (FutuUFTTradeData, the
    // counter's rows as they come).
    public class FuturesTests
    {
        // Through the futures account that LoginHelper.FutuLogin logs in at the shipped futures
        // station (FutuUFTApi), against the stand-in's account 10004: a buy to open at the
        // contract's last price fills, and the hold query shows the long lots.
        [Fact]
        public void AFuturesOrderGetsItsNumberAndItsFillShowsInTheHolds()
        {
            var futures = Login.LoginTests.FuturesLogIn();
            var order = Infrastructure.TradeDataTests.Run(() => Infrastructure.TradeDataTests.Answer(futures.Api.Entrust(new FutuEntrustRequest(futures)
            {
                ExchangeType = "F4", ContractCode = "IF2512", EntrustBS = '1', FuturesDirection = '1', EntrustAmount = 2, EntrustPrice = 3800
            })));
            var data = (FutuTradeData)futures.TradeData;
            Infrastructure.TradeDataTests.Run(() => Infrastructure.TradeDataTests.Answer(data.QueryHoldInfo()));

            Assert.False(order.HasError, order.ErrorInfo);
            Assert.Matches("^[0-9]+$", order.Response.EntrustNo);
            var held = Assert.Single(data.HoldInfos, h => h.ContractCode == "IF2512");
            Assert.Equal(('1', 2), (held.EntrustBS, held.HoldAmount));
        }
    }
}
