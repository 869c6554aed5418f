using Bribebex.PBOXFAST.ArbitrageTool.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using SELLAFEN;
using Xunit;
using ETFApplyRequest = SELLAFEN.ETFApplyRequest;

namespace PTrade.Tests.Sellafen
{
    // The futures-spot arbitrage's ETF creation (016 ManualEtfAR.Apply → SELLAFENContext.EntrustData →
    // 062's DataApi.ETFApply) sends the creation through the securities user's trade API and takes
    // the order number as the reply carries it: UFTApi's plain number, PTradeApi's
    // "number&exchange type", none when the counter gives none. The counter deals a creation of one basket at once: the
    // logged-in account's is redeemed again, which gives its basket back; the other account, which holds no component,
    // is funded with the basket's cash (its cash component and each component replaced at its last price and replace ratio).
    public class ArbitrageETFApplyTests
    {
        private static ETFApplyResonse Apply(SecuUser user) => new DataApi { SecuUser = user }.ETFApply(new ETFApplyRequest
        {
            StockCode = "510050", Market = MarketExchangeTypeHelper.ExchangeTypeToMarketCode("1"), EntrustAmount = 60000, EntrustPrice = 0, BatchNo = 3
        });

        [Fact]
        public void AnETFCreationAnswersWithTheNumberItsReplyCarriesOnEitherTradeApi()
        {
            var secu = LoginTests.LogIn();
            var replies = TradeDataTests.Run(() =>
            {
                var ptrade = new SecuUser { FundAccount = "100001", NodeType = NodeType.UF20, QueryRequestNum = 50, Api = new PTradeApi() };
                ptrade.LoadData();
                TradeDataTests.Fund("100001", 7000 + 10000 * 10.5 * 1.1 + 5000 * 11.2 * 1.1);
                var created = new[] { Apply(secu), Apply(ptrade) };
                Assert.False(new DataApi { SecuUser = secu }.ETFRedeem(new SELLAFEN.ETFRedeemRequest { StockCode = "510050", Market = MarketExchangeTypeHelper.ExchangeTypeToMarketCode("1"), EntrustAmount = 60000, EntrustPrice = 2.8, BatchNo = 3 }).IsError);
                return created;
            });

            Assert.All(replies, r =>
            {
                Assert.False(r.IsError, r.ErrorInfo);
                Assert.Equal("510050", r.ApplyCode);
                Assert.Equal(3, r.BatchNo);
                Assert.True(r.EntrustNo > 0);
            });
        }
    }
}
