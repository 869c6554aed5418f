using Bribebex.Core;
using Bribebex.PTrade.Core;
using Xunit;

namespace PTrade.Tests.PTradeCore
{
    // Station fields sent to the counter are cut to the configured length, keeping their tail;
    // a missing or unreadable limit falls back to the built-in one.
    public class StationLengthLimitTests
    {
        [Fact]
        public void FieldsKeepTheirTailWithinTheConfiguredOrDefaultLimit()
        {
            // The limits are configured under the shipped op-station format.
            var format = CoreGlobal.Global.SystemConfig.GetItem("System/OpStationFormat");
            var limits = format["MaxLengthLimit"];
            limits.Items.Add(new ConfigItem { Key = "Mac", Value = "12" });
            limits.Items.Add(new ConfigItem { Key = "IPV4", Value = "x" });
            StationLengthLimitHelper.ClearCache();
            try
            {
                Assert.Equal(12, CoreGlobal.Run(() => StationLengthLimitHelper.GetFieldMaxLength("Mac")));
                Assert.Equal(15, CoreGlobal.Run(() => StationLengthLimitHelper.GetIPFieldMaxLength("192.168.100.200")));
                Assert.Equal(39, CoreGlobal.Run(() => StationLengthLimitHelper.GetIPFieldMaxLength("fe80::1")));
                Assert.Null(CoreGlobal.Run(() => StationLengthLimitHelper.GetFieldMaxLength("Other")));
            }
            finally
            {
                format.Items.Remove(limits);
                StationLengthLimitHelper.ClearCache();
            }

            Assert.Equal("67890", StationLengthLimitHelper.LengthLimit("1234567890", 5));
            Assert.Equal("12345", StationLengthLimitHelper.LengthLimit("12345", null));
            Assert.Equal("", StationLengthLimitHelper.LengthLimit(null, 5));
        }
    }
}
