using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Bribebex.PTrade.SmartInvest;
using Xunit;

namespace PTrade.Tests.SmartInvest
{
    /// <summary>
    /// The smart-invest server as the tests need it: a listener on this machine that keeps the
    /// last form it got and builds each reply from the request: a back test named after the
    /// requested page, a saved strategy numbered after its fund ratio, an error for an unknown
    /// user, a broken body or an HTTP error.
    /// </summary>
    public sealed class SmartInvestListener : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public System.Collections.Specialized.NameValueCollection LastForm { get; private set; }

        public SmartInvestListener()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var root = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(root);
            listener.Start();
            Task.Run(Serve);
            AIRobotStatic.SetQueryServer(false);
            AIRobotStatic.DoMain = root;
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch
                {
                    return;
                }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    body = reader.ReadToEnd();
                }
                var form = HttpUtility.ParseQueryString(body);
                LastForm = form;
                string reply;
                switch (form["u_id"])
                {
                    case "tester" when context.Request.Url.AbsolutePath.EndsWith("/factor/info/save.do"):
                        reply = "{\"errno\":0,\"errmsg\":\"\",\"data\":{\"user_id\":\"tester\",\"factor_id\":\"f" + form["fund_ratio"] + "\"}}";
                        break;
                    case "tester":
                        reply = "{\"errno\":0,\"errmsg\":\"\",\"data\":{\"total_bars\":1,\"total_page\":3,\"backtest_list\":[{\"backtest_id\":\"bt" + form["position"]
                            + "\",\"name\":\"第" + form["position"] + "页\",\"frequency\":\"day\",\"max_drawdown\":0.12,\"algorithm_period_return\":0.3}]}}";
                        break;
                    case "broken":
                        reply = "not json";
                        break;
                    case "down":
                        context.Response.StatusCode = 503;
                        reply = "";
                        break;
                    default:
                        reply = "{\"errno\":-10,\"errmsg\":\"用户未登录\"}";
                        break;
                }
                var bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }

    /// <summary>The back-test list as the smart-invest API asks for it.</summary>
    [Collection("SmartInvest")]
    public class BackTestListTests : IDisposable
    {
        private readonly SmartInvestListener server = new SmartInvestListener();

        public void Dispose()
        {
            server.Dispose();
        }

        [Fact]
        public void APageOfTheListComesBack()
        {
            AIRobotStatic.USER_ID = "tester";

            var ret = AIRobotStatic.Api.GetBackTestListInfo(2);

            Assert.Equal(0, ret.ErrorNo);
            Assert.Equal(3, ret.Result.total_page);
            var item = Assert.Single(ret.Result.backtest_list);
            Assert.Equal("bt2", item.backtest_id);
            Assert.Equal("第2页", item.name);
            Assert.Equal(0.12m, item.max_drawdown);
        }

        [Fact]
        public void AnErrorReplyIsPassedOnAndABadReplyIsAParseError()
        {
            AIRobotStatic.USER_ID = "nobody";
            var refused = AIRobotStatic.Api.GetBackTestListInfo(1);
            Assert.Equal(-10, refused.ErrorNo);
            Assert.Equal("用户未登录", refused.ErrorInfo);
            Assert.Null(refused.Result);

            AIRobotStatic.USER_ID = "broken";
            Assert.Equal(AIRobotLocalApi.ERROR_PARSE_EXCEPTION, AIRobotStatic.Api.GetBackTestListInfo(1).ErrorNo);

            AIRobotStatic.USER_ID = "down";
            var down = AIRobotStatic.Api.GetBackTestListInfo(1);
            Assert.Equal(AIRobotLocalApi.ERROR_PARSE_EXCEPTION, down.ErrorNo);
            Assert.Contains("503", down.ErrorInfo);
        }
    }
}
