using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Enums;
using HttpRequests;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PTrade.Tests.BackTesting
{
    // The back-test stand-in as the program that it also is (BackTestServer.exe [port]).
    public class BackTestServerTests
    {
        [Fact]
        public void TheServerOutlivesTheCommunityLoginRequest()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var exe = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BackTestServer.exe");
            var start = Type.GetType("Mono.Runtime") != null ? new ProcessStartInfo("mono", "\"" + exe + "\" " + port) : new ProcessStartInfo(exe, port.ToString());
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            using (var server = Process.Start(start))
            {
                try
                {
                    var host = server.StandardOutput.ReadLine().Split(' ')[4];

                    // 052's community login (QuaberixCommunitySmartStrategy), addressed to the stand-in: a POST
                    // without a body, which the listener itself refuses before the stand-in sees it.
                    var login = new HttpRequestBuilder();
                    login.SetUrl(host + "login/succeed");
                    login.SetMethod(HttpMethod.POST);
                    login.SetAllowRedirect(false);
                    login.AddFormField("custid", "10001");
                    Assert.Equal(HttpStatusCode.LengthRequired, login.Send().StatusCode());

                    var list = new QUABERIX.Core.Request { Domain = host, Resource = "v1/strategy", Method = QUABERIX.Core.Method.GET }.GetResponse();
                    Assert.Equal(HttpStatusCode.OK, list.Status);
                    Assert.NotNull(JObject.Parse(list.Content)["strategy_list"]);
                }
                finally
                {
                    if (!server.HasExited) server.Kill();
                }
            }
        }
    }
}
