using Bribebex.PBOXFAST.Infrastructure;
using Xunit;

namespace PTrade.Tests.SystemSetting
{
    // The password page (072 PasswordMod, a settings page) and the forced change at login refuse a
    // weak new password of a cash or credit account by the program's rule: 6 to 18 letters, digits
    // or listed symbols, nothing else.
    public class PasswordRuleTests
    {
        [Fact]
        public void ANewPasswordMustBeSixToEighteenLettersDigitsOrSymbols()
        {
            var rule = new Global().PasswordForceUpdateInfo;

            Assert.True(rule.IsValidAlphanumeric("Ab1-@.(x)"));
            Assert.True(rule.IsValidAlphanumeric(new string('7', 18)));
            Assert.False(rule.IsValidAlphanumeric("abc12"));
            Assert.False(rule.IsValidAlphanumeric(new string('7', 19)));
            Assert.False(rule.IsValidAlphanumeric("abc 123"));
            Assert.False(rule.IsValidAlphanumeric("密码密码密码"));
            Assert.False(rule.IsValidAlphanumeric(null));
        }
    }
}
