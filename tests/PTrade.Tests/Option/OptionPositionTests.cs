using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Xunit;

namespace PTrade.Tests.Option
{
    // The option screens read the account's positions from its trade data: the counter's rows,
    // completed from the loaded contracts where the counter left the option type or unit out; a
    // refused query leaves no positions. Through the option API and the T2 stand-in.
    public class OptionPositionTests
    {
        // Through the option account that LoginHelper.OptionLogin logs in (OptionPTradeApi), against
        // the stand-in's account 10003 (named by its holder account): a buy to open at the
        // contract's last price fills, and the position query shows the long position with the
        // contract's unit, its current and available amounts up by the fill, and its premium (权利金) what
        // it cost: each lot bought at the contract's last price (0.12) of 10000 units.
        [Fact]
        public void AnOptionOrderGetsItsNumberAndItsFillShowsInThePositions()
        {
            var option = Login.LoginTests.OptionLogIn();
            var data = option.TradeData;
            // The rows that QueryPositions puts in Positions (a timed refresh that joins the query may empty those again).
            System.Collections.Generic.List<OptionQryPositionResponse> Positions() => ((Reply<OptionQryPositionResponse>)Infrastructure.TradeDataTests.Run(() => Infrastructure.TradeDataTests.Query(() => data.QueryPositions()))).Result;
            var before = Positions().Where(p => p.OptionCode == "10004001").Select(p => (p.CurrentAmount, p.EnableAmount)).DefaultIfEmpty().Single();
            // As the option order panel sends it (OptionUser.BatchEntrust, numbered through the callbacks).
            var order = Infrastructure.TradeDataTests.Run(() => Infrastructure.TradeDataTests.Answer(option.BatchEntrust(new[] { new OptionEntrustRequest(option)
            {
                ExchangeType = "1", OptionCode = "10004001", EntrustBS = '1', EntrustOC = 'O', CoveredFlag = '0', EntrustAmount = 3, EntrustPrice = 0.12, EntrustProp = "0"
            } })));
            var positions = Positions();

            Assert.False(order.HasError, order.ErrorInfo);
            Assert.Equal(1, order.Response.SuccessNum);
            var held = Assert.Single(positions, p => p.OptionCode == "10004001");
            Assert.Equal('0', held.HoldType);
            Assert.Equal(10000, held.AmountPerHand);
            Assert.Equal((before.CurrentAmount + 3, before.EnableAmount + 3), (held.CurrentAmount, held.EnableAmount));
            Assert.Equal(held.CurrentAmount * 0.12 * 10000, held.Premium, 2);
        }

        // A position query that names no account is refused by the counter (the stand-in).
        [Fact]
        public void ARefusedPositionQueryLeavesNoPositions()
        {
            var data = Infrastructure.TradeDataTests.Run(() =>
            {
                var tradeData = new OptionTradeData(new OptionUser { FundAccount = "", NodeType = NodeType.UF20, QueryRequestNum = 50, Api = new OptionPTradeApi(TORREBEX.WPF.Core.UcfContext.T2) });
                tradeData.Positions.Add(new OptionQryPositionResponse { OptionCode = "10004009" });
                Assert.True(Infrastructure.TradeDataTests.Query(() => tradeData.QueryPositions()).HasError);
                return tradeData;
            });

            Assert.Empty(data.Positions);
        }
    }
}
