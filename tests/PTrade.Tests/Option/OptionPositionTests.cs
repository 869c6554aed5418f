using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using PTrade.Tests.Fakes;
using Xunit;

namespace PTrade.Tests.Option
{
    // The option screens read the account's positions from its trade data: the counter's rows,
    // completed from the loaded contracts where the counter left the option type or unit out; a
    // refused query leaves no positions.
    public class OptionPositionTests
    {
        private static OptionTradeData Query(Reply<OptionQryPositionResponse> answer)
        {
            var events = new EventAggregator();
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? PTradeCore.CoreGlobal.Global : service == typeof(IEventAggregator) ? events : null;
            try
            {
                var user = new OptionUser { FundAccount = "100001", NodeType = NodeType.UF20, Api = new FakeApi<IOptionApi>((method, args) => method == "QueryPosition" ? Task.FromResult(answer) : null).Api };
                var data = new OptionTradeData(user);
                data.AllOptionCodeDic["10004001"] = new OptionQryOptionCodeResponse { OptionType = 'C', AmountPerHand = 10000, ExeEndDate = 20261223 };
                data.Positions.Add(new OptionQryPositionResponse { OptionCode = "10004009" });
                Assert.True(data.QueryPositions().Wait(10000), "no answer");
                return data;
            }
            finally
            {
                IoC.GetInstance = before;
            }
        }

        // Through the option account that LoginHelper.OptionLogin logs in (OptionPTradeApi), against
        // the stand-in's account 10003 (named by its holder account): a buy to open at the
        // contract's last price fills, and the position query shows the long position with the
        // contract's unit.
        [Fact]
        public void AnOptionOrderGetsItsNumberAndItsFillShowsInThePositions()
        {
            var option = Login.LoginTests.OptionLogIn();
            // As the option order panel sends it (OptionUser.BatchEntrust, numbered through the callbacks).
            var order = Infrastructure.TradeDataTests.Run(() => Infrastructure.TradeDataTests.Answer(option.BatchEntrust(new[] { new OptionEntrustRequest(option)
            {
                ExchangeType = "1", OptionCode = "10004001", EntrustBS = '1', EntrustOC = 'O', CoveredFlag = '0', EntrustAmount = 3, EntrustPrice = 0.12, EntrustProp = "0"
            } })));
            var data = option.TradeData;
            Infrastructure.TradeDataTests.Run(() => Infrastructure.TradeDataTests.Answer(data.QueryPositions()));

            Assert.False(order.HasError, order.ErrorInfo);
            Assert.Equal(1, order.Response.SuccessNum);
            var held = Assert.Single(data.Positions, p => p.OptionCode == "10004001");
            Assert.Equal('0', held.HoldType);
            Assert.Equal(10000, held.AmountPerHand);
        }

        [Fact]
        public void PositionsTakeTheContractsTypeAndUnitOnlyWhereTheCounterGaveNone()
        {
            var data = Query(new Reply<OptionQryPositionResponse>
            {
                Result = new List<OptionQryPositionResponse>
                {
                    new OptionQryPositionResponse { OptionCode = "10004001", HoldType = '1', HoldAmount = 3 },
                    new OptionQryPositionResponse { OptionCode = "10004001", HoldType = '0', OptionType = 'P', AmountPerHand = 5000 },
                }
            });

            Assert.Equal(2, data.Positions.Count);
            Assert.Equal('C', data.Positions[0].OptionType);
            Assert.Equal(10000, data.Positions[0].AmountPerHand);
            Assert.Equal(20261223, data.Positions[0].ExeEndDate);
            Assert.Equal('P', data.Positions[1].OptionType);
            Assert.Equal(5000, data.Positions[1].AmountPerHand);
        }

        [Fact]
        public void ARefusedPositionQueryLeavesNoPositions()
        {
            var refused = new Reply<OptionQryPositionResponse>();
            refused.SetError(-1, "busy");

            Assert.Empty(Query(refused).Positions);
        }
    }
}
