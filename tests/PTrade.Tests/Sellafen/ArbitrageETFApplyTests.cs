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
    // "number&exchange type", none when the counter gives none.
    public class ArbitrageETFApplyTests
    {
        private static ETFApplyResonse Apply(SecuUser user) => new DataApi { SecuUser = user }.ETFApply(new ETFApplyRequest
        {
            StockCode = "510050", Market = MarketExchangeTypeHelper.ExchangeTypeToMarketCode("1"), EntrustAmount = 900000, EntrustPrice = 0, BatchNo = 3
        });

        [Fact]
        public void AnETFCreationAnswersWithTheNumberItsReplyCarriesOnEitherTradeApi()
        {
            var secu = LoginTests.LogIn();
            var replies = TradeDataTests.Run(() =>
            {
                var ptrade = new SecuUser { FundAccount = "100001", NodeType = NodeType.UF20, QueryRequestNum = 50, Api = new PTradeApi() };
                ptrade.LoadData();
                return new[] { Apply(secu), Apply(ptrade) };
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
