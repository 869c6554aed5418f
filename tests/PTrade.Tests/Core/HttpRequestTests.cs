using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Bribebex.Core;
using Xunit;

namespace PTrade.Tests.Core
{
    // Both HTTP clients of Bribebex.Core talk to a listener on this machine that echoes what it got.
    public class HttpRequestTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string root;

        public HttpRequestTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            root = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(root);
            listener.Start();
            Task.Run(Serve);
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
                var text = $"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath}{context.Request.Url.Query}|{body}|{context.Request.Headers["Cookie"]}";
                var bytes = Encoding.UTF8.GetBytes(text);
                context.Response.StatusCode = context.Request.Url.AbsolutePath.EndsWith("missing") ? 404 : 200;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }

        [Fact]
        public void RequestSendsParametersInTheQueryOrTheFormBody()
        {
            var get = new Request { Domain = root, Resource = "\\api/quote", Method = Method.GET }
                .AddParameters("code", "600570").AddParameters("name", "").GetResponse();
            Assert.Equal(HttpStatusCode.OK, get.Status);
            Assert.Equal("GET /api/quote?code=600570||", get.Content);

            var post = new Request { Domain = root, Resource = "api/entrust", Method = Method.POST }
                .AddParameters("amount", "100").AddParameters("remark", "a b").GetResponse();
            Assert.Equal("POST /api/entrust|amount=100&remark=a+b|", post.Content);

            var missing = new Request { Domain = root, Resource = "missing" }.GetResponse();
            Assert.Equal(HttpStatusCode.NotFound, missing.Status);
        }

        [Fact]
        public void HttpMethodPostsItsParametersAsAForm()
        {
            var http = new HttpMethod { Url = root + "risk/check" };
            http.AddParam("discont_item", "4");
            http.AddParam("service_code", "FUND");

            Assert.Equal("POST /risk/check|discont_item=4&service_code=FUND|", http.Post());
        }
    }
}
