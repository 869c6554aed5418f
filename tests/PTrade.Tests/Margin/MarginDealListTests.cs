using System;
using System.Collections.Generic;
using System.IO;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using T2Sdk;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Xunit;

namespace PTrade.Tests.Margin
{
    // The margin deal list (033 QueryMarginDealViewModel) reloads from CreTradeData when the
    // margin trade data sends its "fromtqxd" deal update; the query runs through PTradeApi on the
    // shared T2 connection, here pointed at the T2 stand-in server.
    public class MarginDealListTests
    {
        private static T2StandInServer server;

        [Fact]
        public void AMarginDealQueryRebuildsTheFillsAndTellsTheDealList()
        {
            var events = new EventAggregator();
            var handler = (T2DataHandler)UcfContext.T2;
            if (!handler.Connected)
            {
                server = new T2StandInServer().Start();
                handler.Init(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "t2sdk.ini"), true);
                handler.Configuration.Servers = server.Address;
                handler.Connect(5000);
            }
            var global = PTradeCore.CoreGlobal.Global;
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? global : service == typeof(IEventAggregator) ? events : null;
            var updates = new List<DealInfoUpdateMessage>();
            events.GetEvent<PubSubEvent<DealInfoUpdateMessage>>().Subscribe(updates.Add);
            try
            {
                var user = new CreUser { FundAccount = "200001", NodeType = NodeType.UF20, QueryRequestNum = 50, Api = new PTradeApi() };
                var data = new CreTradeData(user);
                data.DealDictionary[new DealDictionaryKey("9", "1", "600570")] = new MarginDealQryResponse { EntrustNo = "9", StockCode = "600570" };
                var query = data.QueryDealInfo();
                Assert.True(query.Wait(20000), "no answer");

                Assert.False(query.Result.HasError, query.Result.ErrorInfo);
                Assert.Empty(data.GetDealInfos(d => true));
                var update = Assert.Single(updates);
                Assert.Equal("fromtqxd", update.UpdateType);
                Assert.Equal("200001", update.FundAccount);
            }
            finally
            {
                IoC.GetInstance = before;
            }
        }
    }
}
