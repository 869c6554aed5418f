using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using PTrade.Tests.Fakes;
using Xunit;

namespace PTrade.Tests.Futures
{
    // The futures position tab reads the account's holds from its trade data: the counter's rows of
    // one contract, side and hedge type become one line, whose summed prices are turned into prices
    // per lot by the contract's multiplier.
    public class FuturesTests
    {
        // Through the futures account that LoginHelper.FutuLogin logs in at the shipped futures
        // station (FutuUFTApi), against the stand-in's account 10004: a buy to open at the
        // contract's last price fills, and the hold query shows the long lots.
        [Fact]
        public void AFuturesOrderGetsItsNumberAndItsFillShowsInTheHolds()
        {
            var futures = Login.LoginTests.FuturesLogIn();
            var order = Infrastructure.TradeDataTests.Run(() => Infrastructure.TradeDataTests.Answer(futures.Api.Entrust(new FutuEntrustRequest(futures)
            {
                ExchangeType = "F4", ContractCode = "IF2512", EntrustBS = '1', FuturesDirection = '1', EntrustAmount = 2, EntrustPrice = 3800
            })));
            var data = (FutuTradeData)futures.TradeData;
            Infrastructure.TradeDataTests.Run(() => Infrastructure.TradeDataTests.Answer(data.QueryHoldInfo()));

            Assert.False(order.HasError, order.ErrorInfo);
            Assert.Matches("^[0-9]+$", order.Response.EntrustNo);
            var held = Assert.Single(data.HoldInfos, h => h.ContractCode == "IF2512");
            Assert.Equal(('1', 2), (held.EntrustBS, held.HoldAmount));
        }

        [Fact]
        public void HoldRowsOfOneContractSideAndHedgeAreMergedIntoOneLineWithPricesPerLot()
        {
            var answer = new Reply<FutuQryHoldResponse>
            {
                Result = new List<FutuQryHoldResponse>
                {
                    new FutuQryHoldResponse { ContractCode = "IF2512", EntrustBS = '1', HedgeType = '1', HoldAmount = 1, OpenPrice = 1140000, Margin = 100 },
                    new FutuQryHoldResponse { ContractCode = "IF2512", EntrustBS = '1', HedgeType = '1', HoldAmount = 2, OpenPrice = 2287200, Margin = 200 },
                    new FutuQryHoldResponse { ContractCode = "IF2512", EntrustBS = '2', HedgeType = '1', HoldAmount = 1, OpenPrice = 1155000 },
                }
            };
            var events = new EventAggregator();
            var before = IoC.GetInstance;
            var contracts = FutuTradeData.ContractCodes;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? PTradeCore.CoreGlobal.Global : service == typeof(IEventAggregator) ? events : null;
            FutuTradeData data;
            try
            {
                var user = new FutuUser { FundAccount = "800001", Api = new FakeApi<IFutuApi>((method, args) => method == "QueryHold" ? Task.FromResult(answer) : null).Api };
                data = new FutuTradeData(user);
                FutuTradeData.ContractCodes = new List<FutuQryContractCodeResponse> { new FutuQryContractCodeResponse { ContractCode = "IF2512", ExchangeType = "F4", Multiplier = 300 } };
                Assert.True(data.QueryHoldInfo().Wait(10000), "no answer");
            }
            finally
            {
                IoC.GetInstance = before;
                FutuTradeData.ContractCodes = contracts;
            }

            Assert.Equal(2, data.HoldInfos.Count);
            var buy = data.HoldInfos.Single(h => h.EntrustBS == '1');
            Assert.Equal(3, buy.HoldAmount);
            Assert.Equal(300, buy.Margin);
            Assert.Equal(3808, buy.OpenPrice, 6);
            Assert.Equal("F4", buy.ExchangeType);
            Assert.Equal(3850, data.HoldInfos.Single(h => h.EntrustBS == '2').OpenPrice, 6);
        }
    }
}
