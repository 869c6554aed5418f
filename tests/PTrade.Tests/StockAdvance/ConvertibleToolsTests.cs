using System;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using ConvertibleFileServer;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    /// <summary>
    /// 018's convertible tools (their view models are WPF screens, which do not load under Mono): both monitor the
    /// bonds of 028's ConvertibleService that are in their conversion period; the auto-arbitrage opens with a
    /// template, the user's or the shipped system one, whose window it monitors in.
    /// </summary>
    public class ConvertibleToolsTests
    {
        // The tools' one service downloads the file that the shipped System/ConvertibleFileUrl names (the file stand-in: the
        // convertible bonds of the T2 stand-in's data file) and keeps each bond that has a quote, as its stock has, with
        // the stock and its conversion price.
        [Fact]
        public void TheToolsBondListHoldsTheConvertibleBondsOfTheShippedFile()
        {
            var url = new Uri(PTradeCore.CoreGlobal.Run(() => SettingService.Read<string>("System/ConvertibleFileUrl")));
            using (new ConvertibleFileStandInServer(url.Port).Start())
            {
                // The codes' quotes at the data file's last prices.
                foreach (var code in new[] { "113001 1 120", "600000 1 10.5", "127001 2 110", "000001 2 11.2" }.Select(c => c.Split(' ')))
                {
                    var market = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(code[1]).First();
                    var price = decimal.Parse(code[2], System.Globalization.CultureInfo.InvariantCulture);
                    ((QuaberixQuoteAdapter)QuaberixContext.QuoteAdapter).Publish(new QuoteSnapshot { ProdCode = code[0], MarketCode = market, LastPrice = price, PreClose = price });
                }

                var bonds = PTradeCore.CoreGlobal.Run(() => Bribebex.Core.Singleton<ConvertibleService>.Instance).GetConvertibleInfos(b => b.IsInTime);

                Assert.Equal(new[] { "113001", "127001" }, bonds.Select(b => b.BondCode).OrderBy(c => c));
                var bond = bonds.Single(b => b.BondCode == "127001");
                Assert.Equal(new[] { "000001", "2" }, new[] { bond.StockCode, bond.ExchangeType });
                Assert.Equal(10.5, bond.ConvertPrice);
            }
        }

        // With no template of the user's, the tool reads the system one (LoadParaTemplateInfo) and starts only
        // within its window (IsInMonitorTime); the template dialog takes it only with the begin before the end.
        [Fact]
        public void TheAutoArbitrageOpensWithTheShippedTemplateAndItsMonitorWindow()
        {
            var template = new ConvertibleAutoArbitrageParaTemplateInfo(PTradeCore.CoreGlobal.Global.SystemConfig.GetItem(@"Convertible\ParaTemplateInfo"));

            Assert.True(template.BeginTime < template.EndTime);
            Assert.Equal(DateTime.Today.AddHours(9.5), template.BeginTime);
            Assert.True(template.PremiumRate < 0);
            Assert.True(template.EntrustAmount > 0);
        }
    }
}
