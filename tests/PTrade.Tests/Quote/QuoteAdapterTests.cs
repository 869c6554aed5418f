using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Xunit;

namespace PTrade.Tests.Quote
{
    // The quote adapter keeps each subscriber's codes and hands pushed snapshots to them.
    public class QuoteAdapterTests
    {
        private static QuoteSnapshot Snapshot(string code, string market, decimal last)
        {
            var snapshot = new QuoteSnapshot { ProdCode = code, MarketCode = market, LastPrice = last };
            snapshot.BidInfos.Add(new BidOfferInfo { No = 0, Price = last - 0.01M, Amount = 10 });
            return snapshot;
        }

        [Fact]
        public void SubscribedSnapshotsArePublishedUntilUnsubscribed()
        {
            var adapter = (QuaberixQuoteAdapter)QuaberixContext.QuoteAdapter;
            var received = new List<QuoteSnapshot>();
            var subscriber = new object();
            adapter.OnPublished += (s, q) => received.Add(q);

            adapter.Subscribe("600000", "SH", subscriber, SubscribeType.Quote);
            adapter.Publish(Snapshot("600000", "sh", 10.5M));
            adapter.Publish(Snapshot("000001", "SZ", 12M));
            adapter.Subscribe(new QuoteCode("600000", "SH"), subscriber, SubscribeType.UnSubscribe);
            adapter.Publish(Snapshot("600000", "SH", 10.6M));

            Assert.Single(received);
            Assert.Equal(10.5M, received[0].LastPrice);
            Assert.Equal(10.49M, received[0].BuyPrice1);
            Assert.Equal(10.6M, adapter.GetSnapshotByCache("600000", "SH").LastPrice);
        }

        [Fact]
        public void CallbackSubscriptionGetsCachedSnapshotAndOnceEndsAfterOnePush()
        {
            var adapter = new QuaberixQuoteAdapter();
            adapter.Publish(Snapshot("510300", "SH", 4M));
            var received = new List<decimal>();
            var subscriber = new object();

            adapter.Subscribe(new[] { new QuoteCode("510300", "SH") }, subscriber, false, q => { received.Add(q.LastPrice); return Task.CompletedTask; });
            adapter.Publish(Snapshot("510300", "SH", 4.1M));
            adapter.Publish(Snapshot("510300", "SH", 4.2M));

            Assert.Equal(new[] { 4M, 4.1M }, received);
        }

        [Fact]
        public void WithoutItsServerTheAdapterIsDisconnectedAndAnswersFromItsCache()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var config = new AdapterConfig();
            var server = new Server { Name = "Closed", Ip = "127.0.0.1", Port = port, AppKey = "key", AppSecret = "secret", QuoteLevel = QuoteLevel.Level1 };
            config.QuoteAdapters.Add(new Adapter { AdapterId = 1, Servers = { server } });
            var adapter = new QuaberixQuoteAdapter();
            var reported = new List<SessionStatus>();
            adapter.OnServerStatusChanged += (s, info, status) => reported.Add(status);
            adapter.Publish(Snapshot("600000", "SH", 10M));

            adapter.Init(config);
            adapter.Connect(10);

            Assert.Equal(ServerStatus.Disconnected, adapter.Status);
            Assert.Equal(SessionStatus.Disconnected, reported.Single());
            Assert.Null(adapter.CurrentServer);
            Assert.Equal(10M, adapter.GetSnapshot("600000", "SH").LastPrice);
            Assert.Empty(adapter.GetTrend("600000", "SH"));
        }

        [Fact]
        public void CloneCopiesTheOrderBook()
        {
            var snapshot = Snapshot("600000", "SH", 10M);
            var copy = QuoteSnapshot.Clone(snapshot);
            snapshot.BidInfos[0].Price = 1M;

            Assert.Equal(9.99M, copy.BidInfos[0].Price);
            Assert.Equal("600000", ((QuoteCode)copy).ProdCode);
        }
    }
}
