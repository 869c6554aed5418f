using System.Net;
using System.Net.Sockets;
using BackTestServer;
using Newtonsoft.Json.Linq;
using Xunit;
using Method = Bribebex.PTrade.Quantization.HttpRequest.Method;
using Request = Bribebex.PTrade.Quantization.HttpRequest.Request;

namespace PTrade.Tests.Quantization
{
    // The quant screens' HTTP layer (Request, HttpRequest.Response) against a server on this machine.
    public class QuantizationHttpRequestTests
    {
        [Fact]
        public void PostsTheFormWithTheSessionCookieAndReadsTheReplyBack()
        {
            using (var server = new BackTestStandInServer().Start())
            {
                var post = new Request { Domain = server.Host, Resource = "/v1/strategy", Method = Method.POST }
                    .AddParameters("strategyName", "均线 交叉")
                    .AddParameters("businessType", "stock");
                post.CookieContainer = new CookieContainer();
                post.CookieContainer.Add(new Cookie("user_id", "u1", "/", "127.0.0.1"));
                var response = post.GetResponse();

                Assert.Equal(HttpStatusCode.OK, response.Status);
                var saved = JObject.Parse(response.Content)["strategy"];
                Assert.Equal("均线 交叉", (string)saved["strategy_name"]);
                Assert.Equal("u1", (string)saved["user_id"]);

                // An empty parameter is left out of the query, so it filters nothing.
                var list = new Request { Domain = server.Host, Resource = "v1/strategy", Method = Method.GET }
                    .AddParameters("biz_type", "").GetResponse();
                Assert.Single((JArray)JObject.Parse(list.Content)["strategy_list"]);
            }
        }

        [Fact]
        public void AnErrorReplyKeepsItsStatusAndBody()
        {
            using (var server = new BackTestStandInServer().Start())
            {
                var response = new Request { Domain = server.Host, Resource = "trade/start", Method = Method.POST }.GetResponse();

                Assert.Equal(HttpStatusCode.NotFound, response.Status);
                Assert.Equal(404, (int)JObject.Parse(response.Content)["error_no"]);
            }
        }

        [Fact]
        public void NoServerGivesBadRequestWithoutContent()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var response = new Request { Domain = "http://127.0.0.1:" + port, Resource = "trade/start", Method = Method.GET }.GetResponse();

            Assert.Equal(HttpStatusCode.BadRequest, response.Status);
            Assert.Equal("", response.Content);
        }
    }
}
