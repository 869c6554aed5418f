using System.Collections.Generic;
using System.Linq;
using System.Net;
using QUABERIX.Adapter.Communication;
using QUABERIX.Core;
using QUABERIX.Engine.BackTesting.SELDERIA.Server;
using Xunit;

namespace PTrade.Tests.Quantization
{
    // The quant login hands its session cookies to the back-test engine (QuantizationBackTestViewModel.UpdateCookie).
    [Collection("Back-test servers")]
    public class EngineCookieTests
    {
        private const string HostSetting = "BackTesting.SELDERIA.Server.Config.iqfapi.host";

        [Fact]
        public void UpdateCookieSharesTheSessionAndRereadsTheServerSetting()
        {
            var before = Authentication.Instance.Credential;
            try
            {
                QuaberixContext.SetConfig(HostSetting, "http://127.0.0.1:1/");
                var engine = new SELDERIAStrategyEngine();
                engine.Initialize();
                QuaberixContext.SetConfig(HostSetting, "http://127.0.0.1:2/");

                engine.UpdateCookie(new List<Cookie> { new Cookie("session", "s1", "/", "127.0.0.1") });

                Assert.Equal("http://127.0.0.1:2/AdapterServer/CLICustomExecute", engine.GetConfig("ServerConfig"));
                var cookie = Authentication.Instance.Credential.CookieContainer.GetAllCookies().Single();
                Assert.Equal("session=s1", cookie.ToString());
            }
            finally
            {
                Authentication.Instance.Credential = before;
                // Back to the host that the program's configuration ships, which the back-test tool's tests use.
                QuaberixContext.SetConfig(HostSetting, null);
            }
        }
    }
}
