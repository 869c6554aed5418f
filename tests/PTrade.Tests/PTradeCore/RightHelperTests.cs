using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Xunit;

namespace PTrade.Tests.PTradeCore
{
    // A menu item's "license" lets it be shown on some node types only: sysnode=(yes list)!(no
    // list); "none" always shows it.
    public class RightHelperTests
    {
        private static bool Shown(string license, NodeType node)
        {
            var item = new ConfigItem { Key = "10001" };
            item.SetAttribute("license", license);
            var global = new Global();
            var before = IoC.GetInstance;
            // The user is made beside the shared settings and no message hub, then logged in here.
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? CoreGlobal.Global : null;
            try
            {
                global.SecuUser = new SecuUser { NodeType = node };
                IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? global : before(service, key);
                return RightHelper.HasRight(item);
            }
            finally
            {
                IoC.GetInstance = before;
            }
        }

        [Fact]
        public void AnItemIsShownOnTheNodesItsLicenseNames()
        {
            Assert.True(Shown("sysnode=(UFT,UST)", NodeType.UST));
            Assert.False(Shown("sysnode=(UFT,UST)", NodeType.XTP));
            Assert.False(Shown("sysnode=!(O32)", NodeType.O32));
            Assert.True(Shown("sysnode=!(O32)", NodeType.XTP));
            Assert.True(Shown("none", NodeType.XTP));
        }
    }
}
