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
        /// <summary>The user of the shipped trade API or of PTrade, and as the panel opens: a buy's order type, the one
        /// a sell adds, and the first price level.</summary>
        private static (SecuUser Secu, string BuyProp, string SellProp, int Levels) Panel(bool ptrade)
        {
            var secu = ptrade ? LoginTests.LogInOnPTrade() : LoginTests.LogIn();
            var config = CoreGlobal.Global.SystemConfig;
            return (secu, config["hkEntrustProp"]["1"].Value, config["hkEntrustProp"]["2"].Value, int.Parse(config["entrustProp"]["EntrustAttribute"].Items[0].Key));
        }

        // 00700 ("G") at the stand-in: last price 320.00, a board lot of 100.
        private static EntrustRequest Order(SecuUser secu, char bs, double price, string prop, int levels) => new EntrustRequest(secu)
        {
            ExchangeType = "G", StockCode = "00700", EntrustPrice = price, EntrustAmount = 100, EntrustBs = bs, EntrustProp = prop, MaxPriceLevels = levels
        };

        /// <summary>An order's status in the order list (its Hong Kong part), where it is one row; 'x' otherwise.</summary>
        private static char Status(SecuTradeData data, string order)
        {
            var rows = data.GetEntrustInfos(e => Number(e.EntrustNo) == Number(order));
            return rows.Count == 1 && data.HKEntrustDictionary.Values.Contains(rows[0]) ? rows[0].EntrustStatus : 'x';
        }

        // The order types it opens with are shipped, and its code check names the code with its board lot.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ThePanelOpensOnShippedOrderTypesAndItsCodeCheckGivesTheBoardLot(bool ptrade)
        {
            var (secu, buyProp, sellProp, _) = Panel(ptrade);
            Assert.All(new[] { buyProp, sellProp }, p => Assert.Contains(CoreGlobal.Global.SystemConfig["entrustProp"]["HKEntrustProps"].Items, i => i.Key == p));
            var stock = TradeDataTests.Call(() => CompanyService.Instance.GetCompany(secu).GetHKStockInfo("00700", "G", buyProp));

            Assert.False(stock.HasError, stock.ErrorInfo);
            Assert.Equal(("港股通示例", 100), (stock.Response.StockName, stock.Response.BuyUnit));
        }

        // Its funds and its buyable amount, in whole lots.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ThePanelReadsItsFundsAndBuyableAmount(bool ptrade)
        {
            var (secu, buyProp, _, levels) = Panel(ptrade);
            var (funds, buyable) = TradeDataTests.Run(() =>
            {
                var company = CompanyService.Instance.GetCompany(secu);
                return (TradeDataTests.Answer(company.QueryHKCapital()), TradeDataTests.Answer(company.GetHKEnableBuyQuery(new EnableBuyQryRequest(secu)
                {
                    ExchangeType = "G", StockCode = "00700", EntrustPrice = 320, EntrustProp = buyProp, EntrustBs = '1', MaxPriceLevels = levels
                })));
            });

            Assert.False(funds.HasError, funds.ErrorInfo);
            Assert.True(Assert.Single(funds.Result).EnableBalance > 0);
            Assert.False(buyable.HasError, buyable.ErrorInfo);
            // What the panel shows: the board lots the funds buy at 320.
            Assert.Equal((int)(funds.Result[0].EnableBalance / 320 / 100) * 100, buyable.Response.EnableBuyAmount);
        }

        // The price bands that QueryHKPriceViewModel hands it give its price step.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ThePanelTakesItsPriceStepFromTheBands(bool ptrade)
        {
            var (secu, _, _, _) = Panel(ptrade);
            var (bands, step) = TradeDataTests.Run(() =>
            {
                var prices = TradeDataTests.Answer(secu.Api.QueryHKPrice(new HKPriceQryRequest(secu) { SpreadType = '\0' }));
                return (prices, CompanyService.Instance.GetCompany(secu).GetHKEntrustPriceInterval(prices.Result, 320));
            });

            Assert.False(bands.HasError, bands.ErrorInfo);
            Assert.Equal(0.2, step, 6);
        }

        // A buy at the last price fills: one row of the order list, which follows its returns, with its deal; the
        // order and deal queries list the same.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AHongKongBuyFillsAsOneRowOfTheOrderList(bool ptrade)
        {
            var (secu, buyProp, _, levels) = Panel(ptrade);
            var data = (SecuTradeData)secu.TradeData;
            var bought = TradeDataTests.Call(() => secu.Api.HKEntrust(Order(secu, '1', 320, buyProp, levels)));
            Assert.False(bought.HasError, bought.ErrorInfo);
            var order = bought.Response.EntrustNo;

            Until(() => Status(data, order) == '8' && data.GetDealInfos(d => Number(d.EntrustNo) == Number(order)).Count == 1, "the Hong Kong row did not follow the counter");
            TradeDataTests.Run(() => (TradeDataTests.Query(() => data.QueryEntrustInfo()), TradeDataTests.Query(() => data.QueryDealInfo())));
            Assert.Equal('8', Status(data, order));
            Assert.Single(data.GetDealInfos(d => Number(d.EntrustNo) == Number(order)));
        }

        // A sell (of a filled buy's shares) and a tool's Hong Kong row (SecuUser.BatchEntrust) stay open as rows of the
        // order list, whose cancel of the open rows (SecuUser.BatchWithdraw) withdraws both; the order query lists the
        // same.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AHongKongSellAndAToolsRowAreCancelledFromTheOrderList(bool ptrade)
        {
            var (secu, buyProp, sellProp, levels) = Panel(ptrade);
            var data = (SecuTradeData)secu.TradeData;
            Assert.False(TradeDataTests.Call(() => secu.Api.HKEntrust(Order(secu, '1', 320, buyProp, levels))).HasError);
            var (sold, tool) = TradeDataTests.Run(() => (TradeDataTests.Answer(secu.Api.HKEntrust(Order(secu, '2', 330, sellProp, levels))),
                TradeDataTests.Answer(secu.BatchEntrust(new[] { Order(secu, '1', 310, buyProp, levels) }))));
            Assert.False(sold.HasError, sold.ErrorInfo);
            Assert.False(tool.HasError, tool.ErrorInfo);
            string[] orders = { sold.Response.EntrustNo, Assert.Single(tool.Response.Responses).EntrustNo };
            string Statuses() => new string(orders.Select(o => Status(data, o)).ToArray());
            Until(() => Statuses() == "22", "the Hong Kong rows did not follow the counter");

            var cancel = TradeDataTests.Call(() => secu.BatchWithdraw(orders.Select(o => data.GetEntrustInfos(e => Number(e.EntrustNo) == Number(o))[0])
                .Select(e => new WithdrawRequest(secu) { EntrustNo = e.EntrustNo, EntrustProp = e.EntrustProp, ExchangeType = e.ExchangeType }).ToList()));

            Assert.Equal((2, 0), (cancel.Response.SuccessNum, cancel.Response.FailNum));
            Until(() => Statuses() == "66", "the cancelled rows did not follow the counter");
            TradeDataTests.Run(() => TradeDataTests.Query(() => data.QueryEntrustInfo()));
            Assert.Equal("66", Statuses());
        }
    }
}
