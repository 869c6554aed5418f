using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using RemoteServiceClient;
using ServiceRequests;
using Xunit;

namespace PTrade.Tests.CodeEditor
{
    // The remote Python service client of 073 posts to a stand-in service listening on this machine.
    public class RemoteServiceClientTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string domain;
        private int requests;

        public RemoteServiceClientTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            domain = $"http://127.0.0.1:{port}";
            listener.Prefixes.Add(domain + "/");
            listener.Start();
            Task.Run(Serve);
        }

        // Answers like the remote service: code 0 with the service name and data echoed, a 500 for "Fail",
        // a body that is no reply for "Garbled".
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
                Interlocked.Increment(ref requests);
                string body;
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    body = reader.ReadToEnd();
                }
                var form = HttpUtility.ParseQueryString(body);
                string service = form["service"];
                string reply = service == "Fail" ? "service failed" : service == "Garbled" ? "<html>"
                    : "{\"code\":0,\"data\":\"" + service + ":" + form["data"] + "\"}";
                context.Response.StatusCode = service == "Fail" ? 500 : 200;
                var bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }

        private ServiceHttpClient Configured()
        {
            var client = new ServiceHttpClient("RemotePythonService");
            client.Configure(domain, "PTrade");
            return client;
        }

        [Fact]
        public void RequestIsPostedAndTheReplyRead()
        {
            var client = Configured();
            Assert.True(client.IsConfigured());

            var reply = client.Send(new ServiceRequest { Service = "GetContent", Data = "x = 1" }, CancellationToken.None);

            Assert.Equal(0, reply.Code);
            Assert.Equal("GetContent:x = 1", reply.Data);
        }

        [Fact]
        public void FailuresComeBackAsNonZeroCodes()
        {
            var client = Configured();

            var failed = client.Send(new ServiceRequest { Service = "Fail", Data = "" }, CancellationToken.None);
            Assert.Equal(500, failed.Code);
            Assert.Equal("service failed", failed.ExceptionText);
            Assert.Null(failed.Data);

            Assert.Equal(-2, client.Send(new ServiceRequest { Service = "Garbled", Data = "" }, CancellationToken.None).Code);

            int before = requests;
            var cancelled = client.Send(new ServiceRequest { Service = "Completion", Data = "{}" }, new CancellationToken(true));
            Assert.Equal(-3, cancelled.Code);
            Assert.Equal(before, requests);

            var unconfigured = new ServiceHttpClient("RemotePythonService");
            Assert.False(unconfigured.IsConfigured());
            Assert.Equal(-2, unconfigured.Send(new ServiceRequest { Service = "Completion", Data = "{}" }, CancellationToken.None).Code);
        }
    }
}
