using System.Collections.Concurrent;
using System.Net;
using Alnonex.H5.SDK;
using Bribebex.PTrade.QuoteMonitor;
using h5sdkCSharp;
using Xunit;

namespace PTrade.Tests.QuoteMonitor
{
    // The quote monitor (050 QuoteMonitorByH5ViewModel, a WPF plug-in behind its own licence check)
    // queues the server's real-data pushes that its session receives and turns each record of their
    // snapshot group into the row it forwards (DataHandleHelper.SnapshotRecordSort). Here the H5
    // stand-in pushes a snapshot to a logged-in session, and the row is read as the monitor reads it.
    public class QuoteMonitorPushTests
    {
        [Fact]
        public void APushedSnapshotBecomesTheRowOfItsCodeWithThePushedPrice()
        {
            using (var server = new H5StandInServer().Start())
            {
                // As the monitor makes it: the messages it receives stay with it until it releases them.
                var adapter = H5SDK.CreateH5SdkAdapter("app-key", "app-secret", null, null, false);
                var options = adapter.CreateSessionOptions();
                options.SetServerIp(IPAddress.Loopback.ToString());
                options.SetServerPort(server.Port);
                var session = adapter.CreateSession(options);
                var pushes = new BlockingCollection<IHsCommMessage>();
                session.OnReceivedEvent += (sender, message) =>
                {
                    if (message.FunctionID == (uint)HsFunctionID.HSFID_ON_RECV_REAL_DATA) pushes.Add(message);
                };
                try
                {
                    Assert.Equal(1, adapter.StartAllSessions(false));
                    // As the monitor's connect does after the login: the server lists no markets, so prices keep scale 1.
                    Assert.Equal(0, DataHandleHelper.QueryAllMarketInfo(session).error_no);

                    var push = new CH5IHsCommMessage();
                    push.SetFunction((uint)HsFunctionID.HSFID_ON_RECV_REAL_DATA);
                    var record = push.SetGroup((int)HsGroupID.HSGID_REALDATA_INFO).AddRecord();
                    record.GetItem((int)HsFieldID.HSFLD_CODE).SetString("600570", 0);
                    record.GetItem(167).SetString("XSHG.ESA.M", 0);
                    record.GetItem(31).SetDouble(37, 0);
                    Assert.Equal(1, server.Push(push));

                    Assert.True(pushes.TryTake(out var received, 5000), "no push arrived");
                    var group = received.GetGroup((int)HsGroupID.HSGID_REALDATA_INFO);
                    Assert.Equal(1, group.RecordCount);
                    var row = DataHandleHelper.SnapshotRecordSort(group.GetRecord(0));

                    Assert.Equal("600570", row.ProdCode);
                    Assert.Equal("XSHG.ESA.M", row.MarketCode);
                    Assert.Equal(37d, row.LastPrice);
                }
                finally
                {
                    adapter.StopAllSessions();
                }
            }
        }
    }
}
