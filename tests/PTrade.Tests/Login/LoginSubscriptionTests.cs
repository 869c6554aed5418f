using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.Login
{
    // As each account's trade data start, the logins subscribe to the counter's topics that the shipped
    // settings name (SecuTradeData.Subscribe, CreTradeData's and OptionTradeData's): a topic the
    // counter refuses shows an error notice. The accounts listed before are listed again afterwards (LoginTests.Unlisted).
    public class LoginSubscriptionTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheLoginsShowNoRefusedSubscription(bool ptrade)
        {
            var global = PTradeCore.CoreGlobal.Global;
            var notices = new List<string>();
            Action<NotifyMessage> shown = m => { if (m.Icon == MessageBoxImage.Error) lock (notices) notices.Add(m.Message?.ToString()); };
            var hub = TradeDataTests.events.GetEvent<PubSubEvent<NotifyMessage>>();
            var (credit, option) = (global.CreUser, global.OptionUser);
            hub.Subscribe(shown);
            if (ptrade) global.UserConfig.SetItem("System/EnablePTrade", true);
            try
            {
                TradeDataTests.Run(() => LoginTests.Unlisted(MultiAccountService.Instance.MultiSecuUsers, () => LoginTests.Unlisted(MultiAccountService.Instance.MultiCreUsers,
                    () => LoginTests.Unlisted(MultiAccountService.Instance.MultiOptionUsers, () =>
                {
                    // As at a start: the cash account first (it subscribes the topics of all accounts too),
                    // then the client's credit and option accounts beside it.
                    global.SecuUser = null;
                    foreach (var login in new Func<Task<Reply>>[] { () => LoginHelper.SecuLogin("10061", "111111", string.Empty),
                        () => LoginHelper.CreditLogin("10002", "111111", true), () => LoginHelper.OptionLogin("10003", "111111", true) })
                    {
                        var reply = TradeDataTests.Answer(login());
                        Assert.False(reply.HasError, reply.ErrorInfo);
                    }
                    return 0;
                }))));
            }
            finally
            {
                hub.Unsubscribe(shown);
                if (ptrade) global.UserConfig["System"].Items.RemoveAll(i => i.Key == "EnablePTrade");
                (global.CreUser, global.OptionUser) = (credit, option);
            }
            Assert.DoesNotContain(notices, n => n.Contains("订阅"));
        }
    }
}
