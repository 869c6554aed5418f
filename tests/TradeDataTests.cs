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

namespace PTrade.Tests.Infrastructure
{
    // The securities user sends its orders and the trade data runs its queries through PTradeApi on
    // the program's shared T2 connection, which these tests point at the T2 stand-in server.
    public class TradeDataTests
    {
        private static T2StandInServer server;

        private static T Run<T>(Func<T> job)
        {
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
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? global : null;
            try
            {
                return job();
            }
            finally
            {
                IoC.GetInstance = before;
            }
        }

        private static SecuUser NewUser(NodeType nodeType) =>
            new SecuUser { FundAccount = "100001", NodeType = nodeType, Api = new PTradeApi() };

        [Fact]
        public void ABatchOfOrdersIsCountedFromTheEntrustAnswers()
        {
            var reply = Run(() =>
            {
                var user = NewUser(NodeType.UF20);
                var requests = new List<EntrustRequest>
                {
                    new EntrustRequest(user) { StockAccount = "A100001", ExchangeType = "1", StockCode = "600570", EntrustAmount = 100, EntrustPrice = 12.5, EntrustBs = EntrustBs.Buy },
                    new EntrustRequest(user) { StockAccount = "0100001", ExchangeType = "2", StockCode = "000001", EntrustAmount = 200, EntrustPrice = 9.8, EntrustBs = EntrustBs.Sell }
                };
                return user.BatchEntrust(requests).Result;
            });

            Assert.False(reply.HasError, reply.ErrorInfo);
            Assert.Equal(2, reply.Response.SuccessNum);
            Assert.Equal(0, reply.Response.FailNum);
            Assert.All(reply.Response.Responses, r => Assert.False(string.IsNullOrEmpty(r.EntrustNo)));
        }

        [Fact]
        public void AnEmptyEntrustQueryClearsTheCachedOrders()
        {
            var data = Run(() =>
            {
                var tradeData = new SecuTradeData(NewUser(NodeType.UF20));
                tradeData.EntrustDictionary["7"] = new EntrustQryResponse();
                tradeData.HKEntrustDictionary["8"] = new EntrustQryResponse();
                var reply = tradeData.QueryEntrustInfo().Result;
                Assert.False(reply.HasError, reply.ErrorInfo);
                return tradeData;
            });

            Assert.Empty(data.EntrustDictionary);
            Assert.Empty(data.HKEntrustDictionary);
        }
    }
}
