using System.Collections.Generic;
using System.Linq;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.Quote
{
    // The trade core cancels one code by name, and asks each code for its underlying.
    public class QuoteCancelAndUnderlyingTests
    {
        [Fact]
        public void CancellingOneCodeStopsOnlyThatCode()
        {
            var adapter = new QuaberixQuoteAdapter();
            var received = new List<string>();
            var subscriber = new object();
            adapter.OnPublished += (s, q) => received.Add(q.ProdCode);

            adapter.Subscribe(new[] { new QuoteCode("600000", "SH"), new QuoteCode("000001", "SZ") }, subscriber);
            adapter.CancelSubscribe("600000", "SH", subscriber);
            adapter.Publish(new QuoteSnapshot { ProdCode = "600000", MarketCode = "SH" });
            adapter.Publish(new QuoteSnapshot { ProdCode = "000001", MarketCode = "SZ" });

            Assert.Equal(new[] { "000001" }, received);
        }

        [Fact]
        public void EachCodeListsItsOwnUnderlying()
        {
            var adapter = new QuaberixQuoteAdapter();
            var market = new MarketSnap { Market = new MarketInfo { MarketCode = "XSHG.ESA.M" } };
            market.ProductGrp.Add(new QuoteSnapshot { ProdCode = "113001", MarketCode = "XSHG.ESA.M", Underlying = "600000" });
            market.ProductGrp.Add(new QuoteSnapshot { ProdCode = "600000", MarketCode = "XSHG.ESA.M", PrdType = "ESA" });
            adapter.CachedData.SetMarket(market);

            var groups = adapter.GetUnderlyingCode(new[] { new QuoteCode("113001", "XSHG.ESA.M"), new QuoteCode("600000", "XSHG.ESA.M") });

            var bond = groups[0].UnderlyingCodeArray.Single();
            Assert.Equal(("113001", "600000", "ESA", "XSHG.ESA.M"), (groups[0].ProdCode, bond.Underlying, bond.UnderlyingType, bond.HqTypeCode));
            Assert.Empty(groups[1].UnderlyingCodeArray);
        }
    }
}
