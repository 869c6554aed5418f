using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    /// <summary>
    /// The ETF screens price both legs from the books of the snapshots they receive, through 028's
    /// ETFArbitageService (their view models are WPF screens, which do not load under Mono): the
    /// auto-arbitrage values the basket at the components' offers and sells a unit of the ETF into its
    /// bids, and the ETF trend orders at the shallowest offer level that covers the amount.
    /// </summary>
    public class ETFSnapshotTests
    {
        private static QuoteSnapshot Book(string code, decimal bid, decimal offer, long handsPerLevel)
        {
            var snapshot = new QuoteSnapshot { ProdCode = code, Name = code, LastPrice = (bid + offer) / 2, PreClose = bid, SharesPerHand = 100 };
            for (int i = 0; i < 5; i++)
            {
                snapshot.BidInfos.Add(new BidOfferInfo { No = i, Price = bid - 0.01m * i, Amount = handsPerLevel });
                snapshot.OfferInfos.Add(new BidOfferInfo { No = i, Price = offer + 0.01m * i, Amount = handsPerLevel });
            }
            return snapshot;
        }

        [Fact]
        public void APremiumIsTheETFsBidWalkOverTheBasketBoughtAtTheComponentsOffers()
        {
            var service = new ETFArbitageService();
            var etf = new ETFCodeQryResponse { FundCode = "510050", ExchangeType = "1", ReportUnit = 1000, CashBalance = 0 };
            // 1000 units into bids of 600 a level: 600 at 1.05, 400 at 1.04.
            double premiumSell = service.GetETFHandicapPrice(etf, Book("510050", 1.05m, 1.06m, 6), '2');
            Assert.Equal((600 * 1.05 + 400 * 1.04) / 1000, premiumSell, 9);

            // The basket's one stock, 100 shares a unit, is bought at its offer walk (one level covers it).
            var component = new ETFComponentInfo { ComponentCode = "600000", ComponentMarket = "1", ReplaceFlag = '1', ComponentUnit = 100, LastPrice = 10 };
            component.BuyHandicapPrice = service.GetComponentCodeHandicapPrice(component, Book("600000", 9.99m, 10.00m, 5), '1', "SellOnePrice");
            Assert.Equal(10.00, component.BuyHandicapPrice, 9);
            var cost = service.GetComponentItemCostBalance(component, etf.ExchangeType);
            double buyIOPV = (cost.BuyCostBalance + cost.BuyReplaceBalance + etf.CashBalance) / etf.ReportUnit;

            // 1.046 against a basket worth 1.0 a share: a premium of 0.046 a share, 46 a unit.
            Assert.Equal(0.046, premiumSell - buyIOPV, 9);
            Assert.True(premiumSell - buyIOPV > 0);
        }

        [Fact]
        public void AnOrderTakesTheShallowestOfferLevelThatCoversItsAmount()
        {
            var book = Book("600036", 30.00m, 30.01m, 3);

            var small = new ETFArbitageService().GetHandicapInfo(book, "FreePrice", 3);
            var large = new ETFArbitageService().GetHandicapInfo(book, "FreePrice", 8);
            var last = new ETFArbitageService().GetHandicapInfo(book, "LastPrice", 8);

            Assert.Equal(30.01, small.HandicapPrice, 9);
            Assert.Equal(3, small.HandicapAmount);
            // 8 hands need three levels of 3: the third offer, with the amount of all three.
            Assert.Equal(30.03, large.HandicapPrice, 9);
            Assert.Equal(9, large.HandicapAmount);
            Assert.Equal((double)book.LastPrice, last.HandicapPrice, 9);
            Assert.Equal(0, last.HandicapAmount);
        }
    }
}
