using System.Collections.Generic;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.Margin
{
    // The margin deal list (033 QueryMarginDealViewModel) reloads from CreTradeData when the
    // margin trade data sends its "fromtqxd" deal update; the query runs through PTradeApi on the
    // shared T2 connection, here pointed at the T2 stand-in server.
    public class MarginDealListTests
    {
        [Fact]
        public void AMarginDealQueryRebuildsTheFillsAndTellsTheDealList()
        {
            var updates = new List<DealInfoUpdateMessage>();
            var dealEvent = TradeDataTests.events.GetEvent<PubSubEvent<DealInfoUpdateMessage>>();
            var token = dealEvent.Subscribe(m => { if (m.FundAccount == "200001") updates.Add(m); });
            TradeDataTests.Run(() =>
            {
                var user = new CreUser { FundAccount = "200001", NodeType = NodeType.UF20, QueryRequestNum = 50, Api = new PTradeApi() };
                var data = new CreTradeData(user);
                data.DealDictionary[new DealDictionaryKey("9", "1", "600570")] = new MarginDealQryResponse { EntrustNo = "9", StockCode = "600570" };
                var query = data.QueryDealInfo();
                Assert.True(query.Wait(20000), "no answer");

                Assert.False(query.Result.HasError, query.Result.ErrorInfo);
                Assert.Empty(data.GetDealInfos(d => true));
                return 0;
            });
            dealEvent.Unsubscribe(token);
            var update = Assert.Single(updates);
            Assert.Equal("fromtqxd", update.UpdateType);
        }
    }
}
