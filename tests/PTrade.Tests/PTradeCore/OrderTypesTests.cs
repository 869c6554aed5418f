using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.PTradeCore
{
    // The order panels (WPF plug-ins, which Mono cannot make) build their order-type lists from the
    // shipped settings and select the first: 028's EntrustPanel as it opens (OnOpened, InitialOptions,
    // InitialEntrustProps: the stock, futures and covered-option panels keep the dictionary's types that
    // GetEntrustPropFilter lets through, 033's margin panels those of its override; on the shipped trade
    // parameters every pair takes market orders), 018's fast-trade and grab panels for a code
    // (EntrustPropList), its grab limit-up panel the types its order-type text names, its multi-account
    // screen the limit and market types, 023's option panel its price types under its lookup's tokens in
    // its key order, 018's HK-Connect screen its types and price levels, and the futures panel its quote
    // level. 018's order confirm names each type its panels offer.
    public class OrderTypesTests
    {
        [Fact]
        public void EachOrderPanelOpensWithTheShippedOrderTypes()
        {
            var secu = LoginTests.LogIn();
            TradeDataTests.Run(() =>
            {
                var config = CoreGlobal.Global.SystemConfig;
                List<string> Kept(string filter) => config["Dictionary"]["EntrustProp"].Items.Where(i => filter.Contains(i.Key)).Select(i => i.Key).ToList();
                Assert.True(TradeHelper.GetIsMarketEntrust(null, null, secu.NodeType));
                var stock = Kept(SpecialRightHelper.GetRightByIndex(4, "1") ? "0QSRU" : "0RU");
                Assert.Equal("0", stock.First());
                Assert.NotEmpty(Kept(SpecialRightHelper.GetRightByIndex(4, "0") ? "1c3d4" : "13d4"));
                Assert.NotEmpty(Kept(Constant.MARKET_ENTRUST_PROP));

                var list = typeof(Bribebex.PTrade.Stock.Advance.Models.GrabTradeMonitorInfo).Assembly
                    .GetType("Bribebex.PTrade.Stock.Advance.ViewModels.EntrustPropList").GetMethod("For", BindingFlags.Static | BindingFlags.NonPublic);
                var offered = new[] { "1", "2" }.SelectMany(exchange =>
                    ((List<ConfigItem>)list.Invoke(null, new object[] { CoreGlobal.Global, exchange, "0", secu.NodeType, null })).Select(i => i.Key)).ToList();
                Assert.Contains("0", offered);
                offered.AddRange(Kept("0" + "9 市价/R 本方优先/6 本方最优/Q 对价"));
                var names = config["MarketPriceType"]["MarketPriceType"].Items;
                Assert.All(offered, key => Assert.NotNull(names.Find(a => a.Key == key).Name));

                var token = typeof(Bribebex.PTrade.Option.Models.OptionEntrustPanel).Assembly.GetType("EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9").GetMethod("aX7VyJWgQi", BindingFlags.Static | BindingFlags.NonPublic);
                Func<int, string> T = n => (string)token.Invoke(null, new object[] { n });
                var prices = config[T(4278)][T(4302)].Items;
                Assert.All(new[] { 4334, 4340, 4350, 4356, 4362, 4368, 4374, 4380, 4390, 4400 }, n => Assert.Contains(prices, i => i.Key == T(n)));

                var hk = config["GgwpTradeClient"];
                Assert.All(new[] { "A", "B" }, key => Assert.Contains(hk["EntrustProps"].Items, e => e.Key == key));
                Assert.Contains(hk["PriceLevels"].Items, i => i.Key == "1003");
                Assert.All(hk["PriceLevels"].Items, i => int.Parse(i.Key));
                Enum.Parse(typeof(Handicap), SettingService.Read<string>("Future_Handicap"));
                return 0;
            });
        }
    }
}
