// The listening part that the stand-in servers of this folder and of stubs/SmartInvestServer share: a
// listener on this machine's loopback address that serves each request on the thread pool, reads its form
// from the query (GET) or the body and writes its JSON reply back. A request that fails ends only itself:
// the listener has already refused and closed a POST without a length (052's community login sends one),
// or the client has hung up.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace BackTestServer
{
    public abstract class StandInListener : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        /// <summary>Listens on the loopback address; port 0 takes a free port.</summary>
        protected StandInListener(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener.Prefixes.Add(Host);
        }

        public int Port { get; }

        /// <summary>The server address for the settings.</summary>
        public string Host => "http://127.0.0.1:" + Port + "/";

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>Runs a server until Enter is pressed or the process ends (the stand-ins' programs).</summary>
        protected static void RunUntilEnter(StandInListener server, string title)
        {
            using (server)
            {
                Console.WriteLine(title + " on " + server.Host);
                if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
            }
        }

        protected void Listen(string title)
        {
            listener.Start();
            new Thread(Loop) { IsBackground = true, Name = title }.Start();
        }

        /// <summary>Answers one request (its form and path as ReadForm and Path give them) with Reply.</summary>
        protected abstract void Serve(HttpListenerContext context);

        protected static NameValueCollection ReadForm(HttpListenerRequest request)
        {
            if (request.HttpMethod == "GET") return request.QueryString;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return HttpUtility.ParseQueryString(reader.ReadToEnd());
        }

        /// <summary>The request's path without its slashes at either end, unescaped.</summary>
        protected static string Path(HttpListenerRequest request) => Uri.UnescapeDataString(request.Url.AbsolutePath).Trim('/');

        protected static void Reply(HttpListenerContext context, int status, JObject reply)
        {
            var body = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        Serve(context);
                    }
                    catch (Exception)
                    {
                        context.Response.Abort();
                    }
                });
            }
        }
    }
}
