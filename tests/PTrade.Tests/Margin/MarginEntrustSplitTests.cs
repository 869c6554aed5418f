using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using PTrade.Tests.PTradeCore;
using Xunit;

namespace PTrade.Tests.Margin
{
    // A margin order (MarginEntrustPanel.ConfirmAutoSplit) asks for the margin split mode: it is
    // offered a split only above the per-order maximum and only while the margin auto-split
    // setting is on, whatever the securities one says.
    public class MarginEntrustSplitTests
    {
        [Fact]
        public void TheMarginModeFollowsTheMarginAutoSplitSetting()
        {
            var item = new ConfigItem { Key = "SZA" };
            item.SetAttribute("STOCK_TYPE", "0");
            item.SetAttribute("EXCHANGE_TYPE", "2");
            item.SetAttribute("amount_max", "1000000");
            CoreGlobal.Global.SystemConfig["TradeParams"].Items.Add(item);
            CoreGlobal.Global.UserConfig.SetItem("DefaultConfig/IsMarginEntrustAutoSplit", true);
            CoreGlobal.Global.UserConfig.SetItem("DefaultConfig/IsSecuEntrustAutoSplit", false);

            bool Split(SplitModeEnum mode, int amount) => CoreGlobal.Run(() =>
                TradeHelper.IsAutoSplit(SplitTypeEnum.NoSplit, mode, "0", "2", "0", amount, default(NodeType)));

            try
            {
                Assert.True(Split(SplitModeEnum.MarginSplit, 1000001));
                Assert.False(Split(SplitModeEnum.MarginSplit, 1000000));
                Assert.False(Split(SplitModeEnum.SecuSplit, 1000001));
            }
            finally
            {
                CoreGlobal.Global.SystemConfig["TradeParams"].Items.Remove(item);
                CoreGlobal.Global.UserConfig.SetItem("DefaultConfig/IsMarginEntrustAutoSplit", false);
            }
        }
    }
}
