using System.Collections.Concurrent;
using System.Collections.Generic;
using Alnonex.H5.SDK;
using LicenseHelper = Bribebex.License.LicenseHelper;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.QuoteMonitor;
using h5sdkCSharp;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.QuoteMonitor
{
    // The quote monitor (050 QuoteMonitorByH5ViewModel, a WPF plug-in behind its own licence check)
    // connects to the current quote station of the shipped settings with its encrypted app key and
    // secret (QueryQuoteServerConf, QuoteServerConnectHandle), loads the markets' price scales and
    // precisions (DataHandleHelper.QueryAllMarketInfo), subscribes the codes asked (SubCodesHandle),
    // queues the server's real-data pushes that its session receives and turns each record of their
    // snapshot group into the row it forwards (DataHandleHelper.SnapshotRecordSort). Here quotes are
    // published to the H5 stand-in that the station names, and the row is read as the monitor reads it.
    public class QuoteMonitorPushTests
    {
        private static CH5IRecord Quote(string code, string market, double price)
        {
            var quote = new CH5IRecord();
            quote.GetItem(48).SetString(code, 0);
            quote.GetItem(167).SetString(market, 0);
            quote.GetItem(31).SetDouble(price, 0);
            return quote;
        }

        [Fact]
        public void APublishedQuoteReachesTheStationsMonitorWithItsDecimals()
        {
            PTradeCore.CoreGlobal.Run(() =>
            {
                var station = SettingService.ReadCurrentMarketStation();
                var port = ushort.Parse(station.GetAttribute(SettingAttribute.QuoteMonitorQuoteServerPort));
                var server = LoginQuoteTests.StandIn(port);
                // 600570 under its bare MIC, which the market list gives as market "XSHG@" (an empty block).
                server.Publish(Quote("600570", "XSHG", 35.61));
                server.Publish(Quote("000001", "XSHE@ESA.M", 11.55));

                var adapter = H5SDK.CreateH5SdkAdapter(LicenseHelper.Decrypt(station.GetAttribute(SettingAttribute.TradeInfoAppKey)),
                    LicenseHelper.Decrypt(station.GetAttribute(SettingAttribute.TradeInfoAppSecret)), null, null, false);
                var options = adapter.CreateSessionOptions();
                options.SetServerIp(station.GetAttribute(SettingAttribute.QuoteMonitorQuoteServerIp), 0);
                options.SetServerPort(port, 0);
                var session = adapter.CreateSession(options);
                var pushes = new BlockingCollection<IHsCommMessage>();
                session.OnReceivedEvent += (sender, message) =>
                {
                    if (message.FunctionID == (uint)HsFunctionID.HSFID_ON_RECV_REAL_DATA) pushes.Add(message);
                };
                try
                {
                    Assert.Equal(1, adapter.StartAllSessions(true));
                    Assert.Equal(0, DataHandleHelper.QueryAllMarketInfo(session).error_no);
                    var codes = new List<H5SdkQuoteCode> { new H5SdkQuoteCode("600570", "XSHG@"), new H5SdkQuoteCode("000001", "XSHE@ESA.M") };
                    Assert.Equal(0, DataHandleHelper.SubCodesHandle(session, codes, 1).error_no);

                    Assert.Equal(1, server.Publish(Quote("000001", "XSHE@ESA.M", 11.57)));

                    Assert.True(pushes.TryTake(out var received, 5000), "no push arrived");
                    var group = received.GetGroup((int)HsGroupID.HSGID_REALDATA_INFO);
                    var row = DataHandleHelper.SnapshotRecordSort(group.GetRecord(0));
                    Assert.Equal(("000001", "XSHE@ESA.M", "XSHE"), (row.ProdCode, row.MarketCode, row.Mic));
                    Assert.Equal(11.57d, row.LastPrice);
                    Assert.Equal(2, row.MarketInfo.PricePrecision);

                    // Pushed under the market as subscribed, so its precision is found: 35.62 stays 35.62.
                    Assert.Equal(1, server.Publish(Quote("600570", "XSHG", 35.62)));
                    Assert.True(pushes.TryTake(out received, 5000), "no push arrived");
                    row = DataHandleHelper.SnapshotRecordSort(received.GetGroup((int)HsGroupID.HSGID_REALDATA_INFO).GetRecord(0));
                    Assert.Equal(("600570", "XSHG@", 35.62d), (row.ProdCode, row.MarketCode, row.LastPrice));
                    DataHandleHelper.SubCodesHandle(session, codes, 2);
                }
                finally
                {
                    adapter.StopAllSessions();
                }
                return 0;
            });
        }
    }
}
