using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using Bribebex.Core;
using Xunit;

namespace PTrade.Tests.Core
{
    public class HelperTests
    {
        public enum Side
        {
            [Description("买入")] Buy,
            Sell
        }

        [Fact]
        public void EnumDescriptionsGoBothWays()
        {
            Assert.Equal("买入", Side.Buy.GetDescription());
            Assert.Equal("Sell", Side.Sell.GetDescription());
            Assert.True(EnumHelper.TryParse("买入", out Side side));
            Assert.Equal(Side.Buy, side);
            Assert.False(EnumHelper.TryParse("卖出", out side));
        }

        [Fact]
        public void CastToConvertsOrFallsBackToTheDefault()
        {
            Assert.Equal(12, "12".CastTo<int>());
            Assert.Equal(Side.Sell, "Sell".CastTo<Side>());
            Assert.Equal(7, "x".CastTo(7));
            Assert.Null(((object)null).CastTo<int?>());
        }

        [Fact]
        public void BlockingDictionaryKeepsTheLatestValueOfAKey()
        {
            using (var queue = new BlockingDictionary<string, int>())
            {
                queue.AddOrUpdate("600570", 1);
                queue.AddOrUpdate("600570", 2);

                Assert.Equal(1, queue.Count);
                Assert.True(queue.TryTake(out var value));
                Assert.Equal(2, value);
                Assert.Equal(0, queue.Count);
            }
        }

        [Fact]
        public void ScheduledTaskRunsOnceItsTimeHasComeUnlessCancelled()
        {
            var ran = new ManualResetEventSlim();
            var cancelledRan = false;
            var cancelled = Schedule.Run(() => cancelledRan = true, 0);
            Schedule.Cancel(cancelled);
            Schedule.Run(ran.Set, 0);

            Assert.True(ran.Wait(20000));
            Assert.False(cancelledRan);
        }

        [Fact]
        public void AScheduledTaskThatThrowsRunsOnceAndTheNextTaskStillRuns()
        {
            var ran = new ManualResetEventSlim();
            var runs = 0;
            Schedule.Run(() => { runs++; throw new InvalidOperationException(); }, 0);
            Schedule.Run(ran.Set, 0);

            Assert.True(ran.Wait(20000));
            Thread.Sleep(2500);
            Assert.Equal(1, runs);
        }

        [Fact]
        public void HashRemoveByConditionAndFullExceptionText()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", "abc".GetMd5Hash());
            Assert.True(" ".IsEmpty());
            var codes = new ObservableCollection<string> { "600570", "000001", "600000" };
            Assert.Equal(2, codes.Remove(c => c.StartsWith("600")));
            Assert.Equal(new[] { "000001" }, codes);
            var text = new InvalidOperationException("outer", new TimeoutException("inner")).ToFullString();
            Assert.Contains("outer", text);
            Assert.Contains("inner", text);
        }
    }
}
