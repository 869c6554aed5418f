using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using T2Sdk;
using TORREBEX.Communication;
using Xunit;

namespace PTrade.Tests.TradeApi
{
    // OptionApi (the independent option counter) packs its calls through UfxFunction on the
    // connection it is given; these tests give it one to the T2 stand-in server.
    public class OptionApiTests
    {
        private static T2StandInServer server;

        private static T2DataHandler Connect()
        {
            if (server == null) server = new T2StandInServer().Start();
            var handler = new T2DataHandler();
            handler.Init(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "t2sdk.ini"), true);
            handler.Configuration.Servers = server.Address;
            handler.Connect(5000);
            return handler;
        }

        private static OptionEntrustRequest Order(string fundAccount)
        {
            return new OptionEntrustRequest(null)
            {
                FundAccount = fundAccount, ExchangeType = "1", OptionCode = "10004001",
                EntrustAmount = 3, EntrustPrice = 0.1234, EntrustBS = '1', EntrustOC = 'O'
            };
        }

        private static T Await<T>(Task<T> task)
        {
            Assert.True(task.Wait(10000), "no answer");
            return task.Result;
        }

        [Fact]
        public void AnOptionOrderIsAnsweredAndReportedAsALocalOrder()
        {
            var api = new OptionApi(Connect())
            {
                StockAccountInfos = new List<StockAccountQryResponse> { new StockAccountQryResponse { ExchangeType = "1", StockAccount = "A880001" } }
            };
            OptionQryEntrustResponse local = null;
            OnEntrustReply seen = (reply, isSuccess) =>
            {
                if (reply is OptionQryEntrustResponse order && order.FundAccount == "880001") local = order;
            };
            UfxCallback.OnEntrustReply += seen;
            Reply<OptionEntrustResponse> answer;
            try
            {
                answer = Await(api.Entrust(Order("880001")));
            }
            finally
            {
                UfxCallback.OnEntrustReply -= seen;
            }

            Assert.False(answer.HasError, answer.ErrorInfo);
            // The counter's order number is kept with the exchange type, as every order key is.
            Assert.Matches(@"^\d+&1$", answer.Response.EntrustNo);
            Assert.NotNull(local);
            Assert.Equal(answer.Response.EntrustNo, local.EntrustNo);
            Assert.Equal("10004001", local.OptionCode);
            Assert.Equal(3, local.EntrustAmount);
            Assert.Equal('0', local.EntrustStatus);
        }

        // The exercise panel sends an exercise through the company of the account's counter; on
        // the independent option counter the subscription counter's exercise is OptionPTradeApi's.
        [Fact]
        public void AnExerciseOnTheSubscriptionCounterIsAnswered()
        {
            var answer = Infrastructure.TradeDataTests.Run(() =>
            {
                var api = new OptionApi(Connect());
                var user = new OptionUser { FundAccount = "880001", NodeType = NodeType.UST, Api = api };
                var company = CompanyService.Instance.GetCompany(user);
                Assert.IsType<USTCompany>(company);
                // The exercise names the holder account of the stand-in's option account 10003, which
                // first buys the rights it exercises (at the last price, so the buy fills).
                var buy = Order("10003");
                buy.EntrustPrice = 0.12;
                Assert.False(Await(api.Entrust(buy)).HasError);
                var exercise = Order("880001");
                exercise.StockAccount = "A000010003";
                return Await(company.OptionExerciseEntrust(exercise));
            });

            Assert.False(answer.HasError, answer.ErrorInfo);
        }

        [Fact]
        public void AnOrderThatCannotBeSentComesBackAsAnErrorAndIsNotReported()
        {
            var api = new OptionApi(new T2DataHandler());
            bool reported = false;
            OnEntrustReply seen = (reply, isSuccess) =>
            {
                if (reply is OptionQryEntrustResponse order && order.FundAccount == "880002") reported = true;
            };
            UfxCallback.OnEntrustReply += seen;
            Reply<OptionEntrustResponse> answer;
            try
            {
                answer = Await(api.Entrust(Order("880002")));
            }
            finally
            {
                UfxCallback.OnEntrustReply -= seen;
            }

            Assert.True(answer.HasError);
            Assert.False(string.IsNullOrEmpty(answer.ErrorInfo));
            Assert.Null(answer.Response.EntrustNo);
            Assert.False(reported);
        }

        [Fact]
        public void APushedOrderIsReadWithItsExchangeKeyAndAClockTime()
        {
            var api = new OptionApi(new T2DataHandler());
            var packer = new TORREBEX.Communication.T2Packer();
            packer.BeginPack();
            packer.AddField("entrust_no");
            packer.AddField("exchange_type");
            packer.AddField("option_code");
            packer.AddField("entrust_amount", T2PackerFieldType.Int);
            packer.AddField("entrust_status", T2PackerFieldType.Char);
            packer.AddStr("57");
            packer.AddStr("2");
            packer.AddStr("90000123");
            packer.AddInt(4);
            packer.AddChar('2');
            packer.EndPack();

            var order = api.OnEntrustReturn(packer.PackerBuffer);

            Assert.Equal("57&2", order.EntrustNo);
            Assert.Equal("90000123", order.OptionCode);
            Assert.Equal(4, order.EntrustAmount);
            Assert.Equal('2', order.EntrustStatus);
            // No covered flag and no report time in the push: the flag reads '0' and the time is
            // taken from the clock.
            Assert.Equal('0', order.CoveredFlag);
            Assert.NotEqual(0, order.ReportTime);
        }
    }
}
