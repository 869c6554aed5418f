using System;
using System.Collections.Concurrent;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using PTrade.Tests.BackTesting;
using PTrade.Tests.Login;
using PTrade.Tests.PTradeCore;
using Xunit;
using QuantizationStatic = Bribebex.PTrade.Quantization.QuantizationStatic;

namespace PTrade.Tests.Quantization
{
    /// <summary>
    /// The quant login that the shell's start runs for the user (QuantizationLoginHelper.AutoLogin: an auto-login
    /// to the shipped quant servers, the back-test stand-in), made afresh, as the helper's runs once a process.
    /// </summary>
    internal static class QuantSession
    {
        public static SecuUser LogIn()
        {
            Assert.NotNull(ShippedBackTestServer.Server);
            var global = CoreGlobal.Global;
            var user = LoginTests.LogIn();
            global.SecuUser = user;
            var events = new EventAggregator();
            var logins = new BlockingCollection<QuantizationLoginMessage>();
            events.GetEvent<PubSubEvent<QuantizationLoginMessage>>().Subscribe(logins.Add);
            WithGlobal(events, () =>
            {
                var servers = global.SystemConfig.GetItem(QuantizationLoginHelper.QUANTIZATION_SERVER).Items.Select(i => new QuantServerInfo { ServerAddress = i.Value }).ToList();
                new QuantizationAutoLogin(servers, false, false).StartUpAutoLogin(user.FundAccount, user.Password);
                Assert.True(logins.TryTake(out var login, 30000) && login.IsLogin, "no quant login");
            });
            return user;
        }

        /// <summary>
        /// The quant screens' request client after the login: the first screen that uses the quant statics makes
        /// it from the session and reads the server's client configuration (their static constructor, run again
        /// here: other tests of this process used them before).
        /// </summary>
        public static IHttpRequestApi Api()
        {
            LogIn();
            WithGlobal(new EventAggregator(), () => typeof(QuantizationStatic).TypeInitializer.Invoke(null, null));
            return QuantizationStatic.GetApi();
        }

        /// <summary>Runs a job with the container giving the logged-in context and the event aggregator.</summary>
        private static void WithGlobal(IEventAggregator events, Action job)
        {
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? CoreGlobal.Global : service == typeof(IEventAggregator) ? events : before(service, key);
            try
            {
                job();
            }
            finally
            {
                IoC.GetInstance = before;
            }
        }
    }
}
