using Bribebex.PTrade.Core;
using Xunit;

namespace PTrade.Tests.PTradeCore
{
    // Order quantities and prices snap to their lot or tick, down unless told otherwise.
    public class UtilityRoundTests
    {
        [Fact]
        public void QuantitiesAndPricesSnapToTheirStep()
        {
            Assert.Equal(200, 250.Round(100));
            Assert.Equal(300, 250.Round(100, RoundType.Ceiling));
            Assert.Equal(0.03, 0.0349.Round(0.01));
            Assert.Equal(10.05, 10.046.Round(0.01, RoundType.Ceiling));
        }
    }
}
