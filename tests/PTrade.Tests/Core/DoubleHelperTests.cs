using Bribebex.Core;
using Xunit;

namespace PTrade.Tests.Core
{
    // Prices and quantities are compared through DoubleHelper's absolute tolerance of 1e-8.
    public class DoubleHelperTests
    {
        [Fact]
        public void ValuesWithinTheToleranceAreEqualAndNotGreater()
        {
            Assert.True((0.1 + 0.2).DoubleEquals(0.3));
            Assert.False(1.000000005.DoubleGreaterThan(1.0));
            Assert.True(1.00000002.DoubleGreaterThan(1.0));
        }

        [Fact]
        public void NullOperandIsNeitherEqualNorGreater()
        {
            double? none = null;
            Assert.False(none.DoubleEquals(1.0));
            Assert.False(none.DoubleGreaterThan(1.0));
        }
    }
}
