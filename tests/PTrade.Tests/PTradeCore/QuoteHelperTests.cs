using System.Collections.Generic;
using Bribebex.PTrade.Core;
using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.PTradeCore
{
    // An order's price is read from the chosen book level, moved by whole ticks toward the trade
    // and kept within the day's limits.
    public class QuoteHelperTests
    {
        private static QuoteSnapshot Book()
        {
            return new QuoteSnapshot
            {
                ProdCode = "600000",
                MarketCode = "XSHG",
                LastPrice = 9.99m,
                UpPrice = 10.02m,
                DownPrice = 8.99m,
                OfferInfos = new List<BidOfferInfo> { new BidOfferInfo { Price = 10.00m }, new BidOfferInfo { Price = 10.01m } },
                BidInfos = new List<BidOfferInfo>(),
            };
        }

        [Fact]
        public void PriceComesFromTheBookLevelMovedByWholeTicksAndClampedToTheLimits()
        {
            var book = Book();

            var buy = QuoteHelper.GetHandicapPrice(book, Handicap.OfferPrice5, EntrustBS.Buy, OffsetType.Value, 2.7, 0.01);
            Assert.Equal(10.03, buy);
            QuoteHelper.CorrectPrice(book, ref buy);
            Assert.Equal(10.02, buy);

            // An empty bid side falls back to the last price; a sell moves down.
            Assert.Equal(9.97, QuoteHelper.GetHandicapPrice(book, Handicap.BidPrice1, EntrustBS.Sell, OffsetType.Value, 2, 0.01));
            // A percentage offset moves nothing.
            Assert.Equal(10.00, QuoteHelper.GetHandicapPrice(book, Handicap.OfferPrice1, EntrustBS.Buy, OffsetType.Percent, 2, 0.01));
        }
    }
}
