using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using PTrade.Tests.PTradeCore;
using static PTrade.Tests.TradeApi.OrderReturnsTests;
using Xunit;

namespace PTrade.Tests.Stock
{
    // 074's Hong Kong connect order panel (HKEntrustPanelViewModel, a WPF view model) followed through
    // its calls on the shipped settings, under the shipped trade API and with PTrade on: the order types
    // and price level it opens with, its code check, funds and buyable amount (028 HSCompany), the price
    // bands that QueryHKPriceViewModel hands it, its orders (ISecuApi.HKEntrust), a tool's Hong Kong row
    // (SecuUser.BatchEntrust, as the fast-trade and basket screens send one) and the order list's cancel of
    // the open rows (SecuUser.BatchWithdraw).
    public class HKEntrustPanelTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AHongKongBuyFillsASellIsCancelledEachOneRowThatFollowsItsReturns(bool ptrade)
        {
            var secu = ptrade ? LoginTests.LogInOnPTrade() : LoginTests.LogIn();
            var data = (SecuTradeData)secu.TradeData;
            // As the panel opens: a buy's order type, the one a sell adds, and the first price level.
            var config = CoreGlobal.Global.SystemConfig;
            string buyProp = config["hkEntrustProp"]["1"].Value, sellProp = config["hkEntrustProp"]["2"].Value;
            Assert.All(new[] { buyProp, sellProp }, p => Assert.Contains(config["entrustProp"]["HKEntrustProps"].Items, i => i.Key == p));
            int levels = int.Parse(config["entrustProp"]["EntrustAttribute"].Items[0].Key);
            // 00700 ("G") at the stand-in: last price 320.00, a board lot of 100.
            EntrustRequest Order(char bs, double price, int amount, string prop) => new EntrustRequest(secu)
            {
                ExchangeType = "G", StockCode = "00700", EntrustPrice = price, EntrustAmount = amount, EntrustBs = bs, EntrustProp = prop, MaxPriceLevels = levels
            };

            var (stock, funds, bands, step, buyable, bought, sold, none, tool) = TradeDataTests.Run(() =>
            {
                var company = CompanyService.Instance.GetCompany(secu);
                var code = TradeDataTests.Answer(company.GetHKStockInfo("00700", "G", buyProp));
                var capital = TradeDataTests.Answer(company.QueryHKCapital());
                var prices = TradeDataTests.Answer(secu.Api.QueryHKPrice(new HKPriceQryRequest(secu) { SpreadType = '\0' }));
                var enable = TradeDataTests.Answer(company.GetHKEnableBuyQuery(new EnableBuyQryRequest(secu)
                {
                    ExchangeType = "G", StockCode = "00700", EntrustPrice = 320, EntrustProp = buyProp, EntrustBs = '1', MaxPriceLevels = levels
                }));
                return (code, capital, prices, company.GetHKEntrustPriceInterval(prices.Result, 320), enable, TradeDataTests.Answer(secu.Api.HKEntrust(Order('1', 320, 100, buyProp))),
                    TradeDataTests.Answer(secu.Api.HKEntrust(Order('2', 330, 100, sellProp))), TradeDataTests.Answer(secu.Api.HKEntrust(Order('1', 320, 0, buyProp))),
                    TradeDataTests.Answer(secu.BatchEntrust(new[] { Order('1', 310, 100, buyProp) })));
            });
            foreach (var reply in new Reply[] { stock, funds, bands, buyable, bought, sold, tool }) Assert.False(reply.HasError, reply.ErrorInfo);
            string[] orders = { bought.Response.EntrustNo, sold.Response.EntrustNo, Assert.Single(tool.Response.Responses).EntrustNo };
            Assert.Equal(("港股通示例", 100), (stock.Response.StockName, stock.Response.BuyUnit));
            Assert.True(Assert.Single(funds.Result).EnableBalance > 0);
            Assert.Equal(0.2, step, 6);
            // What the panel shows: the board lots the funds buy at 320.
            Assert.Equal((int)(funds.Result[0].EnableBalance / 320 / 100) * 100, buyable.Response.EnableBuyAmount);
            // An order of no amount is refused.
            Assert.True(none.HasError);

            // Each order is one row of the order list (in its Hong Kong part), which follows its returns: the
            // buy filled, the sell and the tool's buy open.
            List<EntrustQryResponse> Rows(string order) => data.GetEntrustInfos(e => Number(e.EntrustNo) == Number(order));
            string Statuses() => new string(orders.Select(o => Rows(o).Count == 1 && data.HKEntrustDictionary.Values.Contains(Rows(o)[0]) ? Rows(o)[0].EntrustStatus : 'x').ToArray());
            Until(() => Statuses() == "822", "the Hong Kong rows did not follow the counter");
            Assert.Single(data.GetDealInfos(d => Number(d.EntrustNo) == Number(orders[0])));
            // The order list's cancel of the open rows.
            var cancel = TradeDataTests.Run(() => TradeDataTests.Answer(secu.BatchWithdraw(orders.Skip(1).Select(o => Rows(o)[0])
                .Select(e => new WithdrawRequest(secu) { EntrustNo = e.EntrustNo, EntrustProp = e.EntrustProp, ExchangeType = e.ExchangeType }).ToList())));
            Assert.Equal((2, 0), (cancel.Response.SuccessNum, cancel.Response.FailNum));
            Until(() => Statuses() == "866", "the cancelled rows did not follow the counter");

            // The queries list the same rows.
            TradeDataTests.Run(() => (TradeDataTests.Query(() => data.QueryEntrustInfo()), TradeDataTests.Query(() => data.QueryDealInfo())));
            Assert.Equal("866", Statuses());
            Assert.Single(data.GetDealInfos(d => Number(d.EntrustNo) == Number(orders[0])));
        }
    }
}
