using System.Collections.Concurrent;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Xunit;

namespace PTrade.Tests.Infrastructure
{
    // The trade data sorts and deduplicates orders, deals and capital flows through these comparers and keys.
    public class ComparerTests
    {
        [Fact]
        public void NumberTextSortsByValueWithNullFirst()
        {
            var sorted = new[] { "12", "9", null, "100" }.OrderBy(x => x, new IntComparer()).ToList();
            Assert.Equal(new[] { null, "9", "12", "100" }, sorted);
            Assert.Equal(0, Comparer.IntComparer(null, null));
            Assert.True(Comparer.IntComparer("7", null) > 0);
            Assert.True(Comparer.IntComparer("100000000", "99999999") > 0);
        }

        [Fact]
        public void CapitalFlowsWithTheSameSerialAndFlagAreOne()
        {
            var flows = new[]
            {
                new CapitalFlowQryResponse { SerialNo = "1", BusinessFlag = "4001" },
                new CapitalFlowQryResponse { SerialNo = "1", BusinessFlag = "4001" },
                new CapitalFlowQryResponse { SerialNo = "1", BusinessFlag = "4002" },
            };
            Assert.Equal(2, flows.Distinct(new CapitalFlowComparer()).Count());
        }

        [Fact]
        public void ADealIsKeptOncePerOrderBusinessIdAndStock()
        {
            var deals = new ConcurrentDictionary<DealDictionaryKey, string>();
            Assert.True(deals.TryAdd(new DealDictionaryKey("101", "B1", "600000"), "first"));
            Assert.False(deals.TryAdd(new DealDictionaryKey("101", "B1", "600000"), "again"));
            Assert.True(deals.TryAdd(new DealDictionaryKey("101", "B2", "600000"), "second fill"));

            var key = new DealDictionaryKey("101", "B1", "600000");
            Assert.Equal(key, (DealDictionaryKey)key.ToString());
        }
    }
}
