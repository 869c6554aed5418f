using System.Linq;
using System.Collections.Generic;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    // The fast-trade panel (018 FastTradePanelViewModel, a WPF plug-in) sends an order above the
    // shipped SplitAmount in parts of decreasing size under the per-order maximum, at most the shipped
    // MaxSplitAmount of them; with the user's batch setting on, as one batch whose fields list the
    // parts with "|" after each (Constants.CurrencyTradeCnDivide), through the logged-in user's trade
    // API. Its reply handler reads each part's result and counter number by the same separator; each
    // part is an order of the counter's book.
    public class FastTradeOrderTests
    {
        [Fact]
        public void AnOrderAboveTheSplitAmountGoesOutAsOneBatchWhosePartsTheCounterNumbersAndFillsEach()
        {
            var secu = LoginTests.LogIn();
            var settings = PTradeCore.CoreGlobal.Global.UserConfig;
            settings.SetItem("BuyScreenBatchTrade", true);
            try
            {
                var reply = TradeDataTests.Run(() =>
                {
                    const int amount = 2500000;
                    Assert.True(amount > SettingService.Read<int>("SplitAmount") && SettingService.Read<bool>("BuyScreenBatchTrade"));
                    var parts = TradeHelper.GetSplitAmountList(SplitTypeEnum.NoSplit, SplitModeEnum.SecuSplit, "0", "1", "0", amount, true, secu.NodeType);
                    Assert.Equal(new List<int> { 1000000, 999900, 500100 }, parts);
                    Assert.True(parts.Count <= SettingService.Read<int>("MaxSplitAmount"));

                    // The buys are paid for by a transfer in.
                    TradeDataTests.Fund(secu.FundAccount, amount * 10.5);
                    var request = new SecuBatchEntrustRequest(secu) { EntrustNum = parts.Count };
                    foreach (var part in parts)
                    {
                        request.ExchangeTypeStr += "1";
                        request.EntrustBsStr += '1';
                        request.StockCodeStr += "600000" + Constants.CurrencyTradeCnDivide;
                        request.EntrustPriceStr += 10.5 + Constants.CurrencyTradeCnDivide;
                        request.EntrustAmountStr += part + Constants.CurrencyTradeCnDivide;
                        request.EntrustPropStr += "0";
                    }
                    return TradeDataTests.Answer(secu.Api.SecuBatchEntrust(request));
                });

                Assert.False(reply.HasError, reply.ErrorInfo);
                Assert.Equal(3, reply.Response.SuccessNum);
                Assert.Equal("000", reply.Response.EntrustResult);
                var numbers = reply.Response.EntrustNoStr.Split('|');
                Assert.All(new[] { numbers[0], numbers[1], numbers[2] }, n => Assert.False(string.IsNullOrEmpty(n)));
                Assert.Equal("500100", reply.Response.EntrustAmountStr.Split('|')[2]);
                // Each part is an order of the counter's book: at the last price it has filled.
                var data = (SecuTradeData)secu.TradeData;
                var query = TradeDataTests.Run(() => TradeDataTests.Query(() => data.QueryEntrustInfo()));
                Assert.False(query.HasError, query.ErrorInfo);
                // The counter's returns may still be on their way: each part shows filled once they are in.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => new[] { numbers[0], numbers[1], numbers[2] }.All(n => data.EntrustDictionary.Values.Any(
                    e => e.EntrustStatus == '8' && e.EntrustNo.Split('&', ':')[0] == n.Split('&', ':')[0])), 20000));
            }
            finally
            {
                settings.Modules.RemoveAll(m => m.Key == "BuyScreenBatchTrade");
            }
        }

        // With no price in its box, the panel asks the buyable amount at the quote's price
        // (GetDefaultEntrustPrice): the level the settings name for the side, the previous close
        // where that level is empty (none ships: the fixed price, so the previous close).
        [Fact]
        public void TheBuyableAmountWithNoPriceInTheBoxIsAskedAtTheQuotesPrice()
        {
            var secu = LoginTests.LogIn();
            var reply = TradeDataTests.Run(() =>
            {
                var market = MarketExchangeTypeHelper.ExchangeTypeToMarketCode("1");
                ((QuaberixQuoteAdapter)QuaberixContext.QuoteAdapter).Publish(new QuoteSnapshot { ProdCode = "600000", MarketCode = market, LastPrice = 10.5m, PreClose = 10.2m });
                var price = QuoteHelper.GetDefaultEntrustPrice("600000", market, '1');
                Assert.Equal(10.2, price, 6);
                return TradeDataTests.Answer(CompanyService.Instance.GetCompany(secu).GetEnableBuyQuery(new EnableBuyQryRequest(secu) { ExchangeType = "1", StockCode = "600000", EntrustPrice = price, EntrustProp = "0", EntrustBs = '1' }));
            });

            Assert.False(reply.HasError, reply.ErrorInfo);
        }
    }
}
