using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Alnonex.H5.SDK;
using Bribebex.PTrade.QuoteMonitor;
using h5sdkCSharp;
using Newtonsoft.Json;
using Xunit;

namespace PTrade.Tests.QuoteMonitor
{
    // The quote monitor's requests (050's DataHandleHelper over H5SdkHelper) against the stand-in H5 quote server,
    // which answers each request with the fields it was sent.
    public class QuoteMonitorH5Tests
    {
        private static readonly List<H5SdkQuoteCode> Codes = new List<H5SdkQuoteCode>
        {
            new H5SdkQuoteCode("600570", "XSHG.ESA.M"),
            new H5SdkQuoteCode("000001", "XSHE.ESA.M"),
        };

        private static void WithSession(ushort port, Action<IH5SdkAdapter, ISession> body)
        {
            var adapter = H5SDK.CreateH5SdkAdapter("app-key", "app-secret");
            var options = adapter.CreateSessionOptions();
            options.SetServerIp(IPAddress.Loopback.ToString());
            options.SetServerPort(port);
            var session = adapter.CreateSession(options);
            try
            {
                body(adapter, session);
            }
            finally
            {
                adapter.StopAllSessions();
            }
        }

        [Fact]
        public void SnapshotQueryReturnsASnapshotForEachPublishedCodeAsked()
        {
            using (var server = new H5StandInServer().Start())
            {
                WithSession(server.Port, (adapter, session) =>
                {
                    Assert.Equal(1, adapter.StartAllSessions(true));
                    foreach (var code in Codes)
                    {
                        var quote = new CH5IRecord();
                        quote.GetItem(48).SetString(code.quoteCode, 0);
                        quote.GetItem(167).SetString(code.quoteType, 0);
                        quote.GetItem(31).SetDouble(code.quoteCode == "600570" ? 35.48 : 11.52, 0);
                        server.Publish(quote);
                    }
                    Assert.Equal(0, DataHandleHelper.QueryAllMarketInfo(session).error_no);
                    // Asked under the market list's market code ("mic@block", here an empty block), as the program joins it.
                    var asked = Codes.Concat(new[] { new H5SdkQuoteCode("600999", "XSHG.ESA.M") }).Select(c => new H5SdkQuoteCode(c.quoteCode,
                        DataHandleHelper.marketInfoDictionary.Values.Single(m => m.Mic == c.quoteType).MarketCode)).ToList();

                    var response = DataHandleHelper.QueryCodeSnapshotHandle(session, asked);

                    Assert.Equal(0, response.error_no);
                    var snapshots = JsonConvert.DeserializeObject<List<H5SdkSnapshot>>(response.body);
                    // The code never published is not among them.
                    Assert.Equal(new[] { "600570", "000001" }, snapshots.Select(s => s.ProdCode));
                    // Each under the market code asked, at the precision of its market.
                    Assert.Equal("XSHE.ESA.M@", snapshots[1].MarketCode);
                    Assert.Equal(new[] { 35.48, 11.52 }, snapshots.Select(s => s.LastPrice));
                    Assert.Empty(snapshots[0].BidInfos);
                });
            }
        }

        [Fact]
        public void CodeSubscriptionIsAnsweredWithTheCountSent()
        {
            using (var server = new H5StandInServer().Start())
            {
                WithSession(server.Port, (adapter, session) =>
                {
                    Assert.Equal(1, adapter.StartAllSessions(true));

                    var response = DataHandleHelper.SubCodesHandle(session, Codes, 1);

                    Assert.Equal(0, response.error_no);
                    Assert.Contains("2", response.reply_info);
                });
            }
        }

        [Fact]
        public void WholeMarketsAreSubscribedAndSnappedWithTheCodesAndPricesHeld()
        {
            using (var server = new H5StandInServer().Start())
            {
                WithSession(server.Port, (adapter, session) =>
                {
                    Assert.Equal(1, adapter.StartAllSessions(true));
                    var held = new[] { ("600570", "XSHG", 35.48), ("600036", "XSHG", 30.12), ("000001", "XSHE", 11.52) };
                    Func<(string, string, double), CH5IRecord> quote = q =>
                    {
                        var record = new CH5IRecord();
                        record.GetItem(48).SetString(q.Item1, 0);
                        record.GetItem(167).SetString(q.Item2, 0);
                        record.GetItem(31).SetDouble(q.Item3, 0);
                        return record;
                    };
                    foreach (var q in held) server.Publish(quote(q));
                    Assert.Equal(0, DataHandleHelper.QueryAllMarketInfo(session).error_no);

                    foreach (var market in new[] { "XSHG", "XSHE" })
                    {
                        Assert.Equal(0, DataHandleHelper.SubMarketHandle(session, market, 1).error_no);
                        var snapped = DataHandleHelper.QueryMarketSnapshotHandle(session, market);

                        Assert.Equal(0, snapped.QueryResponse.error_no);
                        Assert.Equal(held.Where(q => q.Item2 == market).Select(q => (q.Item1, market + "@", q.Item3)),
                            ((List<H5SdkSnapshot>)snapped.ResultResponse).Select(s => (s.ProdCode, s.MarketCode, s.LastPrice)));
                    }
                    // Every code of both markets is now pushed to the session.
                    Assert.All(held, q => Assert.Equal(1, server.Publish(quote(q))));
                });
            }
        }

        [Fact]
        public void MarketWithoutCodesGetsAnErrorReply()
        {
            using (var server = new H5StandInServer().Start())
            {
                WithSession(server.Port, (adapter, session) =>
                {
                    Assert.Equal(1, adapter.StartAllSessions(true));

                    var response = DataHandleHelper.SubMarketHandle(session, "XSHG.ESA.M", 1);

                    Assert.Equal(-1, response.error_no);
                    Assert.Contains("XSHG.ESA.M", response.reply_info);
                });
            }
        }

        [Fact]
        public void EmptyCodeListsAreRefusedBeforeAnyRequest()
        {
            var subscribe = DataHandleHelper.SubCodesHandle(null, new List<H5SdkQuoteCode>(), 2);
            var snapshot = DataHandleHelper.QueryCodeSnapshotHandle(null, new List<H5SdkQuoteCode>());

            Assert.Equal(-1, subscribe.error_no);
            Assert.StartsWith("取消", subscribe.reply_info);
            Assert.Equal(-1, snapshot.error_no);
        }

        [Fact]
        public void RequestOnALostConnectionReportsTheSessionError()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            WithSession(port, (adapter, session) =>
            {
                var closed = new ManualResetEventSlim();
                session.OnCloseEvent += (sender, code) => closed.Set();
                adapter.StartAllSessions(false);
                Assert.True(closed.Wait(5000));

                var reply = H5SdkHelper.QuerySnapshot(session, Codes);

                Assert.True(reply.HasError);
                Assert.Equal(-1, reply.ErrorNo);
                Assert.Contains("-1", reply.ErrorInfo);
                Assert.Null(reply.HsCommMessage);
            });
        }

        [Fact]
        public void MarketCodesAreSentInBatchesOfTheSplitSize()
        {
            var codes = Enumerable.Range(0, 450).Select(i => new H5SdkQuoteCode(i.ToString("D6"), "XSHG.ESA.M")).ToList();

            var batches = DataHelper.GetCodesSplitDic(codes, 200);

            Assert.Equal(new[] { 1, 2, 3 }, batches.Keys);
            Assert.Equal(new[] { 200, 200, 50 }, batches.Values.Select(b => b.Count));
            Assert.Equal("000449", batches[3].Last().quoteCode);
        }
    }
}
