using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.Option
{
    // 023's order list (QueryOptionEntrustViewModel.Withdraw) cancels a row through the account's
    // company (HSCompany.GetOptionWithdraw, OptionPTradeApi.Withdraw).
    public class OptionWithdrawTests
    {
        // Against the stand-in's account 10003: a buy-open below the contract's last price stays
        // open, holding back from the capital tab's enable balance its price times its amount times the
        // contract's unit (10000), and once cancelled from the list its row reads cancelled with no query.
        [Fact]
        public void AnOrderCancelledFromTheOrderListReadsCancelledWithNoQuery()
        {
            var option = Login.LoginTests.OptionLogIn();
            var data = (OptionTradeData)option.TradeData;
            // The row that QueryAsset puts in CurrentAsset (a timed refresh that joins the query may blank that again).
            double Enable() => TradeDataTests.Run(() => ((Reply<OptionQryAssetResponse>)TradeDataTests.Query(data.QueryAsset)).Result.Single().EnableBalance);
            double before = Enable();
            var order = TradeDataTests.Run(() => TradeDataTests.Answer(option.BatchEntrust(new[] { new OptionEntrustRequest(option)
            {
                ExchangeType = "1", OptionCode = "10004001", EntrustBS = '1', EntrustOC = 'O', CoveredFlag = '0', EntrustAmount = 1, EntrustPrice = 0.10, EntrustProp = "0"
            } })));
            Assert.Equal(1, order.Response.SuccessNum);
            Assert.Equal(before - 0.10 * 1 * 10000, Enable(), 2);
            // The row of this order, by the number its answer gave (the list keys it "number&exchange type"; other tests order on the same account meanwhile).
            var no = Assert.Single(order.Response.OptionResponses).EntrustNo;
            OptionQryEntrustResponse row = null;
            Assert.True(System.Threading.SpinWait.SpinUntil(() => (row = data.GetOptionEntrustInfos().SingleOrDefault(e => e.EntrustNo.Split('&')[0] == no)) != null, 20000), "the order was not listed");

            var cancel = TradeDataTests.Run(() => TradeDataTests.Answer(CompanyService.Instance.GetCompany(option)
                .GetOptionWithdraw(new OptionWithdrawRequest(option) { EntrustNo = row.EntrustNo, ExchangeType = row.ExchangeType, EntrustOC = row.EntrustOC })));

            Assert.False(cancel.HasError, cancel.ErrorInfo);
            Assert.True(System.Threading.SpinWait.SpinUntil(() => data.GetOptionEntrustInfos().Single(e => e.EntrustNo == row.EntrustNo).EntrustStatus == '6', 20000), "the row did not read cancelled");
        }
    }
}
