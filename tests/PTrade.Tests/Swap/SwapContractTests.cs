using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.PTradeCore;
using Xunit;

namespace PTrade.Tests.Swap
{
    public class SwapContractTests
    {
        // As the return swap's order panel (ReturnSwapEntrustViewModel) does: its trade data's
        // contract (SwapTradeData.QueryContractInfo) names the orders, and the order query reads
        // them back under it; an amount of 0 is refused.
        [Fact]
        public void OrdersSentUnderTheSwapContractAreReadBackUnderIt()
        {
            Login.LoginTests.LogIn();
            var (contract, refused, sent, read) = Infrastructure.TradeDataTests.Run(() =>
            {
                var login = Infrastructure.TradeDataTests.Answer(LoginHelper.SwapLogin("10005", "111111", "", true));
                Assert.False(login.HasError, login.ErrorInfo);
                var swap = (SwapUser)CoreGlobal.Global.SwapUser;
                var contracts = Infrastructure.TradeDataTests.Query(() => swap.TradeData.QueryContractInfo());
                Assert.False(contracts.HasError, contracts.ErrorInfo);
                var info = swap.TradeData.ContractInfo;
                Reply<SwapSecuEntrustResponse> Entrust(string code, string exchangeType, int amount) =>
                    Infrastructure.TradeDataTests.Answer(swap.Api.SwapSecuEntrust(new SwapSecuEntrustRequest(swap)
                    {
                        ContractId = info.ContractId, SecurityCode = code, ExchangeType = exchangeType, OrderSide = 1, OrderType = 0, EntrustAmount = amount, EntrustPrice = 9.0
                    }));
                var zero = Entrust("600000", "1", 0);
                var orders = new[] { Entrust("600000", "1", 100), Entrust("000001", "2", 300) };
                Assert.All(orders, o => Assert.False(o.HasError, o.ErrorInfo));
                var query = Infrastructure.TradeDataTests.Query(() => swap.TradeData.QueryEntrustInfo());
                Assert.False(query.HasError, query.ErrorInfo);
                return (info.ContractId, zero, orders.Select(o => o.Response.OrderId).ToList(), swap.TradeData.GetEntrustInfos(info));
            });

            Assert.False(string.IsNullOrEmpty(contract));
            Assert.True(refused.HasError);
            Assert.Equal(new[] { ("600000", 100), ("000001", 300) },
                sent.Select(no => read.Single(o => o.OrderId == no)).Select(o => (o.SecurityCode, o.EntrustAmount)));
        }

        // The contract's order and deal lists (SwapTradeData.GetEntrustInfos and GetDealInfos of the
        // contract, which the return swap screens show) take a filled order from the counter's
        // returns, with no query.
        [Fact]
        public void AFilledOrderShowsInItsContractsOrderAndDealListsWithNoQuery()
        {
            Login.LoginTests.LogIn();
            var (swap, order) = Infrastructure.TradeDataTests.Run(() =>
            {
                var login = Infrastructure.TradeDataTests.Answer(LoginHelper.SwapLogin("10005", "111111", "", true));
                Assert.False(login.HasError, login.ErrorInfo);
                var user = (SwapUser)CoreGlobal.Global.SwapUser;
                Assert.False(Infrastructure.TradeDataTests.Query(() => user.TradeData.QueryContractInfo()).HasError);
                // 600000's last price at the stand-in is 10.50: a buy at it fills.
                return (user, Infrastructure.TradeDataTests.Answer(user.Api.SwapSecuEntrust(new SwapSecuEntrustRequest(user)
                {
                    ContractId = user.TradeData.ContractInfo.ContractId, SecurityCode = "600000", ExchangeType = "1", OrderSide = 1, OrderType = 0, EntrustAmount = 100, EntrustPrice = 10.5
                })));
            });

            Assert.False(order.HasError, order.ErrorInfo);
            var info = swap.TradeData.ContractInfo;
            Assert.True(System.Threading.SpinWait.SpinUntil(() => swap.TradeData.GetEntrustInfos(info).Any(o => o.OrderId == order.Response.OrderId && o.OrderStatus == '8')
                && swap.TradeData.GetDealInfos(info).Any(d => d.OrderId == order.Response.OrderId), 10000), "the contract's lists did not take the order");
        }
    }
}
