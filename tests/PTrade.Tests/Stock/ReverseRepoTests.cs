using System;
using System.Linq;
using System.Reflection;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.ViewModels;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.Stock
{
    // 074's reverse-repo screen (ReverseRepoEntrustViewModel, a WPF plug-in followed through its code): its
    // panel (ReverseRepoEntrustPanelViewModel.InitialValues and EntrustPanel.Entrust) sells the repo code under
    // its entrust property, an amount step for each 1000 of funds lent, and its order and deal tabs (the refresh
    // of QueryStockEntrustViewModel and QueryStockDealViewModel) keep the trade data's rows that the screen's
    // filters let through, under the shipped trade API and with PTrade on, at the T2 stand-in.
    public class ReverseRepoTests
    {
        /// <summary>The order and deal tabs' filters, as the screen's InitialDefaultPanels sets them: its lambdas,
        /// taken from the compiled screen.</summary>
        private static Predicate<object>[] TabFilters()
        {
            var lambdas = typeof(ReverseRepoEntrustViewModel).GetNestedType("<>c", BindingFlags.NonPublic);
            return lambdas.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic).Where(m => m.Name.StartsWith("<InitialDefaultPanels>")).OrderBy(m => m.Name)
                .Select(m => (Predicate<object>)m.CreateDelegate(typeof(Predicate<object>), lambdas.GetField("<>9").GetValue(null))).ToArray();
        }

        [Theory]
        [InlineData(false, "1", "204001")]
        [InlineData(true, "2", "131810")]
        public void AReverseRepoIsListedInTheScreensTabsAndAPlainSellIsNot(bool ptrade, string exchangeType, string code)
        {
            var secu = ptrade ? LoginTests.LogInOnPTrade() : LoginTests.LogIn();
            var data = (SecuTradeData)secu.TradeData;
            // The panel's awaited order (ISecuApi.Entrust); with PTrade on, whose awaited reply ends in a FormatException
            // after the counter has taken the order (README), the same order request-numbered (SecuUser.BatchEntrust).
            string Send(EntrustRequest request)
            {
                var sent = ptrade ? TradeDataTests.Call(() => secu.BatchEntrust(new[] { request })).Response.Responses[0] : TradeDataTests.Call(() => secu.Api.Entrust(request)).Response;
                Assert.False(string.IsNullOrEmpty(sent.EntrustNo));
                return sent.EntrustNo;
            }
            // Five of the panel's amount steps for stock type 204, at a rate of 1.75.
            int step = TradeDataTests.Run(() => TradeHelper.GetAmountStep("204", exchangeType, secu.NodeType));
            var repo = Send(new EntrustRequest(secu) { ExchangeType = exchangeType, StockCode = code, EntrustAmount = 5 * step, EntrustPrice = 1.75, EntrustBs = '2', EntrustProp = "100" });
            // A sell of a stock the account holds, as the stock order panel sends it.
            var plain = Send(new EntrustRequest(secu) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = 10.50, EntrustBs = EntrustBs.Sell, EntrustProp = "0" });

            var tabs = TabFilters();
            TradeDataTests.Run(() => TradeDataTests.Query(() => data.QueryEntrustInfo()));
            TradeDataTests.Run(() => TradeDataTests.Query(() => data.QueryDealInfo()));
            var orders = data.GetEntrustInfos(tabs[0]).Select(e => e.EntrustNo).ToList();
            var deals = data.GetDealInfos(tabs[1]).Select(d => d.EntrustNo).ToList();

            Assert.Contains(repo, orders);
            Assert.Contains(repo, deals);
            Assert.DoesNotContain(plain, orders);
            Assert.DoesNotContain(plain, deals);
        }
    }
}
