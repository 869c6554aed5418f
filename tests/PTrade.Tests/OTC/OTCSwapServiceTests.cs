using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.OTCSwap;
using Bribebex.TradeApi;
using PTrade.Tests.PTradeCore;
using Xunit;

namespace PTrade.Tests.OTC
{
    public class OTCSwapServiceTests
    {
        /// <summary>Runs work as the OTC swap user that the login panel logs in (LoginHelper.OTCSwapLogin, the
        /// stand-in's account 10005). That login makes its account the securities user too: the logged-in cash
        /// user of the other tests comes back after it.</summary>
        internal static T AsOTCSwapUser<T>(System.Func<T> work)
        {
            var secu = Login.LoginTests.LogIn();
            return Infrastructure.TradeDataTests.Run(() =>
            {
                try
                {
                    var login = Infrastructure.TradeDataTests.Answer(LoginHelper.OTCSwapLogin("10005", "111111"));
                    Assert.False(login.HasError, login.ErrorInfo);
                    return work();
                }
                finally
                {
                    CoreGlobal.Global.SecuUser = secu;
                }
            });
        }

        // The OTC swap user as the login panel logs it in (LoginHelper.OTCSwapLogin, the stand-in's
        // account 10005) signs a contract as the add-contract panel does, and the service's
        // contract query reads it into the contract list.
        [Fact]
        public void AContractSignedByTheOTCSwapUserIsReadIntoTheContractList()
        {
            var (service, signed) = AsOTCSwapUser(() =>
            {
                var user = (OTCSwapUser)CoreGlobal.Global.OTCSwapUser;
                var sign = Infrastructure.TradeDataTests.Answer(user.Api.OTCSwapContractSign(new OTCSwapContractSignRequest(user)
                {
                    OptExchangeType = '1', OptUnderlyCode = "600000", OccurBalance = 1000000, OccurAmount = 100000, EquityPosition = '1'
                }));
                Assert.False(sign.HasError, sign.ErrorInfo);
                var contracts = new OTCSwapService();
                Assert.True(contracts.RefreshContractInfos().Wait(20000), "no answer");
                return (contracts, sign.Response.ConfirmArchiveNo);
            });

            var contract = Assert.Single(service.ContractInfos, c => c.SwapcompactNo == signed);
            Assert.Equal(("10005", "600000", 1000000d), (contract.FundAccount, contract.OptUnderlyCode, contract.CompactBalance));
        }
    }
}
