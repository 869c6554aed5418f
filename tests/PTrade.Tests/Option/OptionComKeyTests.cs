using System.Collections.Generic;
using Bribebex.PTrade.Option;
using Bribebex.TradeApi;
using Xunit;

namespace PTrade.Tests.Option
{
    // The combination screens key the option positions by code and hold type, and each leg of a
    // combination takes its amounts from the position under its own key.
    public class OptionComKeyTests
    {
        [Fact]
        public void ALegTakesThePositionOfItsCodeAndHoldTypeOnly()
        {
            var positions = new Dictionary<OptionComKey, OptionQryPositionResponse>
            {
                { new OptionComKey("10004001", '0'), new OptionQryPositionResponse { EnableAmount = 5 } },
                { new OptionComKey("10004001", '1'), new OptionQryPositionResponse { EnableAmount = 2 } },
            };

            Assert.True(positions.TryGetValue(new OptionComKey("10004001", '1'), out var leg));
            Assert.Equal(2, leg.EnableAmount);
            Assert.False(positions.ContainsKey(new OptionComKey("10004002", '1')));
        }
    }
}
