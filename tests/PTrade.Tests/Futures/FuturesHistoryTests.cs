using System.Linq;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Xunit;

namespace PTrade.Tests.Futures
{
    // The futures history order and deal screens (QueryFutuHisEntrustViewModel, QueryFutuHisDealViewModel) ask
    // through the account's company (HSCompany) for the dates chosen: the stand-in's account 10004 lists its
    // futures orders and their deals of those dates.
    public class FuturesHistoryTests
    {
        [Fact]
        public void TheHistoryOfTheDayListsAFilledOrderAndItsDeal()
        {
            var futures = Login.LoginTests.FuturesLogIn();
            int today = Infrastructure.TradeDataTests.Today;
            var (order, orders, deals) = Infrastructure.TradeDataTests.Run(() =>
            {
                var placed = Infrastructure.TradeDataTests.Answer(futures.Api.Entrust(new FutuEntrustRequest(futures)
                {
                    ExchangeType = "F4", ContractCode = "IF2512", EntrustBS = '1', FuturesDirection = '1', EntrustAmount = 1, EntrustPrice = 3800
                }));
                var company = CompanyService.Instance.GetCompany(futures);
                return (placed, Infrastructure.TradeDataTests.Answer(company.QueryFutuHisEntrust(new FutuQryHisEntrustRequest(futures) { BeginDate = today, EndDate = today }, null)),
                    Infrastructure.TradeDataTests.Answer(company.QueryFutuHisDeal(new FutuQryHisDealRequest(futures) { BeginDate = today, EndDate = today }, null)));
            });

            Assert.False(order.HasError, order.ErrorInfo);
            Assert.False(orders.HasError, orders.ErrorInfo);
            Assert.Equal("IF2512", orders.Result.Single(o => o.EntrustNo == order.Response.EntrustNo).FutuCode);
            Assert.Equal(1, deals.Result.Single(d => d.EntrustNo == order.Response.EntrustNo).BusinessAmount);
        }
    }
}
