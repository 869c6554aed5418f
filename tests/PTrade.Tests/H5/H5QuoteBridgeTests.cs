using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Alnonex.H5.SDK;
using h5sdkCSharp;
using Xunit;

namespace PTrade.Tests.H5
{
    // Quote requests are built through the H5 bridge (Alnonex.H5.SDK) and answered by the stand-in H5 quote server
    // on this machine; the session options point the bridge at it.
    public class H5QuoteBridgeTests
    {
        private static ISession CreateSession(IH5SdkAdapter adapter, ushort port, Action<ISessionOptions> setup = null)
        {
            var options = adapter.CreateSessionOptions();
            options.SetServerIp(IPAddress.Loopback.ToString());
            options.SetServerPort(port);
            setup?.Invoke(options);
            return adapter.CreateSession(options);
        }

        private static ushort ClosedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void SnapshotRequestComesBackWithTheCodesAsked()
        {
            using (var server = new H5StandInServer().Start())
            {
                foreach (var code in new[] { "600570", "000001" })
                {
                    var quote = new CH5IRecord();
                    quote.GetItem(48).SetString(code, 0);
                    quote.GetItem(167).SetString("XSHG.ESA.M", 0);
                    quote.GetItem(31).SetDouble(code == "600570" ? 35.21 : 11.5, 0);
                    server.Publish(quote);
                }
                var adapter = H5SDK.CreateH5SdkAdapter("app-key", "app-secret");
                var session = CreateSession(adapter, server.Port);
                try
                {
                    Assert.Equal(1, adapter.StartAllSessions(true));
                    Assert.True(session.Connected);
                    Assert.NotEmpty(session.Options.UserToken);

                    var request = session.CreateMessage(3, 3001, 0);
                    request.GetItem(61).SetInt8(1);
                    var codes = request.SetGroup(20030);
                    foreach (var code in new[] { "600570", "000001" })
                    {
                        var record = codes.AddRecord();
                        record.GetItem(48).SetString(code);
                        record.GetItem(167).SetString("XSHG.ESA.M");
                    }
                    var reply = session.SyncCall(request, 5000);

                    Assert.Equal(0u, reply.ErrorNo);
                    Assert.Equal(3001u, reply.FunctionID);
                    var rows = reply.GetGroup(20030);
                    Assert.Equal(2, rows.RecordCount);
                    Assert.Equal("000001", rows.GetRecord(1).GetItem(48).GetString(0));
                    Assert.Equal("XSHG.ESA.M", rows.GetRecord(1).GetItem(167).GetString(0));
                    Assert.Equal(35.21, rows.GetRecord(0).GetItem(31).GetDouble(0));
                    Assert.Null(reply.GetGroup(20052));
                }
                finally
                {
                    adapter.StopAllSessions();
                }
            }
        }

        [Fact]
        public void PushedMessageReachesTheReceivedEvent()
        {
            using (var server = new H5StandInServer().Start())
            {
                var adapter = H5SDK.CreateH5SdkAdapter("app-key", "app-secret");
                var session = CreateSession(adapter, server.Port);
                string code = null;
                uint function = 0;
                var received = new ManualResetEventSlim();
                session.OnReceivedEvent += (sender, message) =>
                {
                    function = message.FunctionID;
                    code = message.GetGroup(20030).GetRecord(0).GetItem(48).GetString(0);
                    received.Set();
                };
                try
                {
                    Assert.Equal(1, adapter.StartAllSessions(true));
                    var push = new CH5IHsCommMessage();
                    push.SetFunction(4001);
                    push.SetGroup(20030).AddRecord().GetItem(48).SetString("600570", 0);

                    Assert.Equal(1, server.Push(push));
                    Assert.True(received.Wait(5000));
                    Assert.Equal(4001u, function);
                    Assert.Equal("600570", code);
                }
                finally
                {
                    adapter.StopAllSessions();
                }
            }
        }

        [Fact]
        public void BadInputIsRefused()
        {
            Assert.Throws<ArgumentNullException>(() => H5SDK.CreateH5SdkAdapter("app-key", ""));
            var options = H5SDK.CreateH5SdkAdapter("app-key", "app-secret").CreateSessionOptions();
            var error = Assert.Throws<H5SessionException>(() => options.SetServerPort(0));
            Assert.NotEqual(0, error.ErrorNo);
            Assert.Throws<H5SessionException>(() => options.SetServerIp("127.0.0.1", 5));
        }

        [Fact]
        public void RequestWithoutFunctionGetsAnErrorReply()
        {
            using (var server = new H5StandInServer().Start())
            {
                var adapter = H5SDK.CreateH5SdkAdapter("app-key", "app-secret");
                var session = CreateSession(adapter, server.Port);
                try
                {
                    Assert.Equal(1, adapter.StartAllSessions(true));
                    var reply = session.SyncCall(session.CreateMessage(3, 0, 0), 5000);

                    Assert.NotEqual(0u, reply.ErrorNo);
                    Assert.NotEmpty(reply.ErrorInfo);
                }
                finally
                {
                    adapter.StopAllSessions();
                }
            }
        }

        [Fact]
        public void ForgedTokenLoginIsReportedUnauthorized()
        {
            using (var server = new H5StandInServer().Start())
            {
                var adapter = H5SDK.CreateH5SdkAdapter("app-key", "app-secret");
                var session = CreateSession(adapter, server.Port, o =>
                {
                    o.UserToken = "forged";
                    o.AuthId = "1";
                });
                H5SDK.ErrorCode? error = null;
                session.OnErrorEvent += (sender, code) => error = code;
                try
                {
                    Assert.Equal(0, adapter.StartAllSessions(true));
                    Assert.Equal(H5SDK.ErrorCode.Unauthorized, error);
                }
                finally
                {
                    adapter.StopAllSessions();
                }
            }
        }

        [Fact]
        public void WithoutServerTheSessionClosesAndCallsFail()
        {
            var adapter = H5SDK.CreateH5SdkAdapter("app-key", "app-secret");
            var session = CreateSession(adapter, ClosedPort());
            var closed = new ManualResetEventSlim();
            H5SDK.ErrorCode? reason = null;
            session.OnCloseEvent += (sender, code) =>
            {
                reason = code;
                closed.Set();
            };
            try
            {
                Assert.Equal(0, adapter.StartAllSessions(true));
                Assert.True(closed.Wait(5000));
                Assert.Equal(H5SDK.ErrorCode.Disconnected, reason);
                var error = Assert.Throws<H5SessionException>(() => session.SyncCall(session.CreateMessage(3, 3001, 0), 1000));
                Assert.Equal(-1, error.ErrorNo);
                Assert.NotEmpty(error.ErrorInfo);
            }
            finally
            {
                adapter.StopAllSessions();
            }
        }
    }
}
