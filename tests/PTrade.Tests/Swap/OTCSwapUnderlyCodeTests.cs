using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.OTCSwap;
using PTrade.Tests.PTradeCore;
using Xunit;

namespace PTrade.Tests.Swap
{
    public class OTCSwapUnderlyCodeTests
    {
        // The ask price and add-contract panels (AddAskPriceViewModel) fill the service's
        // underlying codes as they open, and index them by the code the user picks.
        [Fact]
        public void TheOTCSwapUnderlyingCodesAreReadIntoTheServiceByCode()
        {
            var secu = Login.LoginTests.LogIn();
            var codes = Infrastructure.TradeDataTests.Run(() =>
            {
                try
                {
                    var login = Infrastructure.TradeDataTests.Answer(LoginHelper.OTCSwapLogin("10005", "111111"));
                    Assert.False(login.HasError, login.ErrorInfo);
                    var service = new OTCSwapService();
                    service.GetUnderlyCodeInfos();
                    Assert.True(System.Threading.SpinWait.SpinUntil(() => service.UnderlyCodeDictionary.Count >= 2, 20000), "no codes");
                    return service.UnderlyCodeDictionary;
                }
                finally
                {
                    CoreGlobal.Global.SecuUser = secu;
                }
            });

            Assert.Equal(('1', "浦发银行"), (codes["600000"].OptExchangeType, codes["600000"].OptUnderlyName));
            Assert.Equal('2', codes["000001"].OptExchangeType);
        }
    }
}
