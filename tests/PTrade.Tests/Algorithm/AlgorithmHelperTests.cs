using Bribebex.PTrade.Algorithm;
using Xunit;

namespace PTrade.Tests.Algorithm
{
    /// <summary>The trading clock the slice algorithms schedule by: two sessions, no lunch break.</summary>
    public class AlgorithmHelperTests
    {
        [Fact]
        public void TradingSecondsSkipTheLunchBreak()
        {
            Assert.Equal(60, AlgorithmHelper.GetSeconds(113000, 130100));
            // A whole day: two sessions of two hours.
            Assert.Equal(4 * 3600, AlgorithmHelper.GetSeconds(90000, 160000));
            // The end before the beginning counts nothing.
            Assert.Equal(0, AlgorithmHelper.GetSeconds(140000, 100000));
        }

        [Fact]
        public void AddingSecondsCarriesIntoTheAfternoonSession()
        {
            Assert.Equal(130020, 112950.AddSeconds(30));
            Assert.Equal(93005, 93000.AddSeconds(5));
            // Landing on a session's end stays there.
            Assert.Equal(113000, 112950.AddSeconds(10));
            // Past the last session the time is returned unchanged.
            Assert.Equal(151000, 151000.AddSeconds(30));
        }
    }
}
