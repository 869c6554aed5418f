using System.Runtime.Serialization;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using TORREBEX.WPF.Core;
using Xunit;

namespace PTrade.Tests.TradeApi
{
    // FutuPTradeApi on the program's shared T2 connection, as the securities login's futures user
    // takes it (LoginHelper's futures login of an agent account), pointed at the T2 stand-in.
    public class FutuPTradeApiTests
    {
        [Fact]
        public void TheFuturesUsersLogoutIsLoggedOnTheCounter()
        {
            var reply = Infrastructure.TradeDataTests.Run(() =>
            {
                var user = new FutuUser { FundAccount = "800001", Api = new FutuPTradeApi(UcfContext.T2) };
                // As FutuUser.Logout writes its logout ('O'); the request's constructor reads the
                // entry assembly's version, which the test host has none of, so it is left out.
                var request = (FutuLoginLogInsertRequest)FormatterServices.GetUninitializedObject(typeof(FutuLoginLogInsertRequest));
                request.FundAccount = user.FundAccount;
                request.LoginType = 'O';
                return Infrastructure.TradeDataTests.Answer(user.Api.FutuLoginLogInsert(request));
            });

            Assert.False(reply.HasError, reply.ErrorInfo);
        }
    }
}
