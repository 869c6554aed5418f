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
