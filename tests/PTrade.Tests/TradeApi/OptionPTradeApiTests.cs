using System.Linq;
using System.Threading;
using Bribebex.TradeApi;
using T2Sdk;
using TORREBEX.Communication;
using Xunit;

namespace PTrade.Tests.TradeApi
{
    // The logged-in option account's OptionPTradeApi, on the program's T2 connection to the T2
    // stand-in: orders go out packed by the API's own code and their answers are read back.
    public class OptionPTradeApiTests
    {
        // As LoginHelper.OptionLogin makes it: its holder accounts name the account in the orders it
        // sends without waiting.
        private static OptionPTradeApi Connect() => (OptionPTradeApi)Login.LoginTests.OptionLogIn().Api;

        private static OptionEntrustRequest Order(int amount) => new OptionEntrustRequest(null)
        {
            FundAccount = "10003", ExchangeType = "1", OptionCode = "10004001", EntrustBS = '1', EntrustOC = 'O',
            CoveredFlag = '0', EntrustAmount = amount, EntrustPrice = 0.1234
        };

        [Fact]
        public void AnOptionOrderSentWithoutWaitingIsAnsweredThroughTheEntrustCallback()
        {
            UfxCallback.IsXCMode = false;
            var api = Connect();
            EntrustResponse answer = null;
            int function = 0;
            using (var done = new ManualResetEventSlim())
            {
                OnEntrustResponse answered = (response, functionNo, requestId) =>
                {
                    if (requestId != 93001) return;
                    answer = response;
                    function = functionNo;
                    done.Set();
                };
                OnErrorResponse failed = (code, info, functionNo, requestId) =>
                {
                    if (requestId == 93001) done.Set();
                };
                UfxCallback.OnEntrustResponse += answered;
                UfxCallback.OnErrorResponse += failed;
                try
                {
                    Assert.Equal(93001, api.EntrustAsync(Order(2), 93001));
                    Assert.True(done.Wait(10000), "no answer to the order");
                }
                finally
                {
                    UfxCallback.OnEntrustResponse -= answered;
                    UfxCallback.OnErrorResponse -= failed;
                }
            }
            Assert.NotNull(answer);
            Assert.Equal(362400, function);
            // The order's own fields come back from the request that was sent, keyed by the
            // counter's entrust number.
            Assert.Equal("10004001", answer.StockCode);
            Assert.Equal(2, answer.EntrustAmount);
            Assert.Equal(0.1234, answer.EntrustPrice, 4);
            Assert.Equal('O', answer.EntrustOC);
            Assert.Matches("^[0-9]+$", answer.EntrustNo);
        }

        [Fact]
        public void AnOptionOrderRefusedByTheCounterReachesTheErrorCallbackWithItsCode()
        {
            var api = Connect();
            int errorNo = 0, function = 0;
            string errorInfo = null;
            using (var done = new ManualResetEventSlim())
            {
                OnErrorResponse failed = (code, info, functionNo, requestId) =>
                {
                    if (requestId != 93002) return;
                    errorNo = code;
                    errorInfo = info;
                    function = functionNo;
                    done.Set();
                };
                UfxCallback.OnErrorResponse += failed;
                try
                {
                    api.EntrustAsync(Order(0), 93002);
                    Assert.True(done.Wait(10000), "no answer to the order");
                }
                finally
                {
                    UfxCallback.OnErrorResponse -= failed;
                }
            }
            Assert.Equal(T2StandInServer.ErrorBadAmount, errorNo);
            Assert.Equal(362400, function);
            Assert.Contains("amount", errorInfo);
        }

        [Fact]
        public void AnAwaitedOptionOrderRaisesTheOrderWithItsOptionCode()
        {
            var api = Connect();
            OptionQryEntrustResponse raised = null;
            OnEntrustReply reply = (order, isSuccess) => raised = order as OptionQryEntrustResponse ?? raised;
            UfxCallback.OnEntrustReply += reply;
            try
            {
                var entrust = api.Entrust(Order(3));

                Assert.True(entrust.Wait(10000), "the order did not end");
                Assert.False(entrust.Result.HasError, entrust.Result.ErrorInfo);
            }
            finally
            {
                UfxCallback.OnEntrustReply -= reply;
            }
            Assert.NotNull(raised);
            Assert.Equal("10004001", raised.OptionCode);
            Assert.Equal(3, raised.EntrustAmount);
        }

        [Fact]
        public void AnAwaitedExerciseRefusedByTheCounterComesBackAsAReplyWithItsCode()
        {
            var api = Connect();

            var order = Order(0);
            order.StockAccount = "A000010003";
            var exercise = api.UstExercise(order);

            Assert.True(exercise.Wait(10000), "the exercise did not end");
            Assert.True(exercise.Result.HasError);
            Assert.Equal(T2StandInServer.ErrorBadAmount, exercise.Result.ErrorNo);
        }

        // The paged queries ask each page after the last row received: with pages of one row, the
        // positions (the positions tab's QryPositionAsync) and the combined exercises (the exercise
        // flow's OptionQryCombExerciseFlow) come back each once, as a page of fifty lists them.
        [Fact]
        public void PagesOfOneRowListEachPositionAndCombinedExerciseOnce()
        {
            var option = Login.LoginTests.OptionLogIn();
            var api = (OptionPTradeApi)option.Api;
            string[] Positions(int size) => Infrastructure.TradeDataTests.Ok(api.QryPositionAsync(new OptionQryPositionRequest(option) { QueryRequestNum = size }))
                .Result.Select(p => p.OptionCode + p.HoldType).ToArray();
            string[] Exercises(int size) => Infrastructure.TradeDataTests.Ok(api.QueryOpitonCombExerciseFlow(new OptionQryCombExerciseFlowRequest(option) { QueryRequestNum = size }))
                .Result.Select(e => e.OptCombId).ToArray();
            var (positions, exercises) = Infrastructure.TradeDataTests.Run(() =>
            {
                foreach (var (code, price) in new[] { ("10004001", 0.12), ("10004002", 0.08) })
                {
                    Assert.Equal(1, Infrastructure.TradeDataTests.Answer(option.BatchEntrust(new[] { new OptionEntrustRequest(option)
                    {
                        ExchangeType = "1", OptionCode = code, EntrustBS = '1', EntrustOC = 'O', CoveredFlag = '0', EntrustAmount = 2, EntrustPrice = price, EntrustProp = "0"
                    } })).Response.SuccessNum);
                }
                for (int i = 0; i < 2; i++)
                {
                    Infrastructure.TradeDataTests.Ok(api.OptionCombExercise(new OptionCombExerciseRequest(option) { ExchangeType = "1", FirstOptionCode = "10004001", SecondOptionCode = "10004002", EntrustAmount = 1 }));
                }
                return ((Positions(50), Positions(1)), (Exercises(50), Exercises(1)));
            });

            Assert.True(positions.Item1.Length >= 2);
            Assert.Equal(positions.Item1, positions.Item2);
            Assert.True(exercises.Item1.Length >= 2);
            Assert.Equal(exercises.Item1, exercises.Item2);
        }
    }
}
