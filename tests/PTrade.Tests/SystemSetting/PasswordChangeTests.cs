using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.SystemSetting
{
    // The password page (072 PasswordModViewModel.ModifySecuPassword, a WPF settings page) sends the
    // securities user's change through its trade API, with the user's password as the old one: on the
    // default UFTApi, and on PTradeApi with PTrade on (the page's function 362101). The counter checks
    // the old password and keeps the new one, which the next login takes.
    public class PasswordChangeTests
    {
        private static Reply Change(SecuUser user, string password, string newPassword) => TradeDataTests.Answer(user.Api.ModifyPwd(new ModifyPwdRequest(user)
        {
            FunctionNo = 362101, PasswordType = '2', Password = password, NewPassword = newPassword, AssetProp = '0', IsEncode = "true"
        }));

        private static Reply SignIn(SecuUser user, string password) => TradeDataTests.Answer(user.Api.Login(new LoginRequest { FundAccount = user.FundAccount, Password = password }));

        [Fact]
        public void AChangedPasswordIsTheOneTheNextLoginTakesAndAWrongOldOneIsRefused()
        {
            var secu = LoginTests.LogIn();
            var ptrade = LoginTests.LogInOnPTrade();
            TradeDataTests.Run(() =>
            {
                // The other tests log in with the shipped password: it is set back whatever happens.
                try
                {
                    Assert.True(Change(ptrade, "654321", "Ab123456").HasError);
                    var changed = Change(secu, "111111", "Ab123456");
                    Assert.False(changed.HasError, changed.ErrorInfo);
                    Assert.False(SignIn(secu, "Ab123456").HasError);
                    Assert.True(SignIn(secu, "111111").HasError);
                }
                finally
                {
                    Change(ptrade, "Ab123456", "111111");
                }
                return 0;
            });
            Assert.False(TradeDataTests.Run(() => SignIn(secu, "111111")).HasError);
        }

        // The page's other accounts, each by the request its own method builds: the futures account (ModifyFutuPassword,
        // FutuUFTApi, its user's password as the old one), the OTC swap user (ModifySwapOTCPassword, the user found
        // among the accounts where its login lists it, the old password typed) and an operator in OTC direct mode
        // (ModifyOTCOperatorPassword, on an OTCApi of the securities user's node): the new password is what the next
        // login takes.
        [Fact]
        public void TheFuturesOTCSwapAndOTCOperatorChangesAreTheOnesTheNextLoginTakes()
        {
            var futures = LoginTests.FuturesLogIn();
            var secu = LoginTests.LogIn();
            var swap = OTC.OTCSwapServiceTests.AsOTCSwapUser(() => (OTCSwapUser)MultiAccountService.GetUser(UserType.OTCSwap, "10005"));
            var results = TradeDataTests.Run(() =>
            {
                var api = new OTCApi { SysNodeId = secu.SysnodeId };
                var no = TradeDataTests.Ok(api.AddOTCOperator(new OTCOperatorAddRequest(secu) { OperatorName = "改密员", OpPassword = "246810", OperatorKind = '0' })).Response.OperatorNo;
                Reply Futures(string old, string now) => TradeDataTests.Answer(futures.Api.ModifyPwd(new ModifyPwdRequest(futures) { PasswordType = '2', Password = old, NewPassword = now }));
                Reply Swap(string old, string now) => TradeDataTests.Answer(swap.Api.OTCSwapModPassword(new OTCSwapModPasswordRequest(swap) { Password = old, PasswordType = '2', NewPassword = now }));
                Reply Operator(string old, string now) => TradeDataTests.Answer(api.OTCOperatorModPwd(new OTCOperatorModPwdRequest(secu) { OperatorNo = no, OpPassword = old, NewPassword = now }));
                var signIns = new System.Func<string, Reply>[]
                {
                    p => TradeDataTests.Answer(futures.Api.Login(new FutuLoginRequest { FundAccount = futures.FundAccount, Password = p })),
                    p => TradeDataTests.Answer(new OTCSwapApi().OTCSwapLogin(new OTCSwapLoginRequest { AccountContent = swap.FundAccount, Password = p, PasswordType = '2', InputContent = '0' })),
                    p => TradeDataTests.Answer(new OTCApi().OTCOperatorLogin(new OTCOperatorLoginRequest(null) { OperatorNo = no, OpPassword = p }))
                };
                var changes = new System.Func<string, string, Reply>[] { Futures, Swap, Operator };
                var olds = new[] { "111111", "111111", "246810" };
                // The other tests log in with the shipped passwords: they are set back whatever happens.
                try
                {
                    return Enumerable.Range(0, 3).Select(i => (changes[i](olds[i], "Cd654321").HasError, signIns[i]("Cd654321").HasError)).ToList();
                }
                finally
                {
                    Futures("Cd654321", "111111");
                    Swap("Cd654321", "111111");
                }
            });

            Assert.All(results, r => Assert.Equal((false, false), r));
        }
    }
}
