using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using QUABERIX.Tool.CodeEditor.Python;
using WebSocketSharp;
using WebSocketSharp.Server;
using Xunit;

namespace PTrade.Tests.CodeEditor
{
    // 053's debug session relays the local debugger connection to the remote debug service's WebSocket,
    // here a stand-in WebSocket server on this machine that answers each message.
    public class DebugSessionTests : IDisposable
    {
        private static readonly ConcurrentQueue<string> Queries = new ConcurrentQueue<string>();
        private static readonly System.Threading.ManualResetEventSlim Closed = new System.Threading.ManualResetEventSlim();
        private readonly WebSocketServer server;
        private readonly int port;

        private class RemoteDebugBehavior : WebSocketBehavior
        {
            protected override void OnOpen()
            {
                Queries.Enqueue(Context.RequestUri.Query);
            }

            protected override void OnMessage(MessageEventArgs e)
            {
                Send(Encoding.UTF8.GetBytes("debugger got " + Encoding.UTF8.GetString(e.RawData)));
            }

            protected override void OnClose(CloseEventArgs e)
            {
                Closed.Set();
            }
        }

        public DebugSessionTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new WebSocketServer(IPAddress.Loopback, port, false);
            server.AddWebSocketService<RemoteDebugBehavior>("/remote/exec1/debug");
            server.Start();
        }

        public void Dispose()
        {
            server.Stop();
        }

        [Fact]
        public void DebuggerTrafficIsRelayedToTheRemoteService()
        {
            var session = new DebugSession();
            int localPort = session.Initialize($"http://127.0.0.1:{port}/remote", "exec1", "r1/s2");
            try
            {
                using (var debugger = new TcpClient())
                {
                    debugger.Connect(IPAddress.Loopback, localPort);
                    debugger.ReceiveTimeout = 10000;
                    var stream = debugger.GetStream();
                    var buffer = new byte[256];
                    string reply = null;
                    for (int attempt = 0; attempt < 50 && reply == null; attempt++)
                    {
                        // The relay opens the WebSocket once the debugger has connected; what is sent before that waits.
                        System.Threading.Thread.Sleep(100);
                        if (Queries.IsEmpty) continue;
                        var hello = Encoding.UTF8.GetBytes("hello");
                        stream.Write(hello, 0, hello.Length);
                        reply = Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
                    }
                    Assert.Equal("debugger got hello", reply);
                }
                // The debugger hanging up ends the relay, which closes its link to the remote service.
                Assert.True(Closed.Wait(10000), "the remote link stayed open");
                string query;
                Assert.True(Queries.TryDequeue(out query));
                Assert.Equal("?route=r1&shard=s2", query);
            }
            finally
            {
                session.Dispose();
            }

            // A route must have the "route/shard" form.
            Assert.Throws<ArgumentOutOfRangeException>(() => new DebugSession().Initialize($"http://127.0.0.1:{port}/remote", "exec1", "r1"));
        }
    }
}
