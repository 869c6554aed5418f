using Bribebex.PBOXFAST.Infrastructure;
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
    }
}
