using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.ArbitrageTool.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using PTrade.Tests.Fakes;
using SELLAFEN;
using Xunit;

namespace PTrade.Tests.Sellafen
{
    // The arbitrage tool's covered lock (StockCoveredLock, which the SELLAFEN modules call through
    // IDataApi) sends the counter a covered transfer on the option user's fund account of asset
    // property '0', and hands the counter's answer or error back in the modules' terms.
    public class ArbitrageCoveredLockTests
    {
        // The counter records the covered transfer it is sent and answers it, or refuses it with Error.
        private class CoveredCounter
        {
            public OptionCoveredTransRequest Sent;
            public string Error;

            public object Answer(string method, object[] args)
            {
                if (method != "OptionCoveredTrans")
                {
                    return null;
                }
                Sent = (OptionCoveredTransRequest)args[0];
                var reply = new Reply<OptionCoveredTransResponse>();
                if (Error != null)
                {
                    reply.SetError(Error);
                }
                else
                {
                    reply.Response = new OptionCoveredTransResponse { InitDate = 20261213, EntrustNo = "42", EntrustTime = 93000 };
                }
                return Task.FromResult(reply);
            }
        }

        private static StockCoveredLockResponse Lock(CoveredCounter counter)
        {
            var global = PTradeCore.CoreGlobal.Global;
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? global : service == typeof(IEventAggregator) ? new EventAggregator() : null;
            try
            {
                var user = new OptionUser { FundAccount = "300001", Api = new FakeApi<IOptionApi>(counter.Answer).Api };
                var tradeData = new OptionTradeData(user);
                tradeData.OptionFundAccountInfos = new List<AccountQryResponse>
                {
                    new AccountQryResponse { FundAccount = "300001", AssetProp = 'B' },
                    new AccountQryResponse { FundAccount = "100001", AssetProp = '0' },
                };
                typeof(OptionUser).GetProperty("TradeData").SetValue(user, tradeData);
                var api = new DataApi { OptionUser = user };
                return api.StockCoveredLock(new StockCoveredLockRequest { ExchangeType = "SH", StockCode = "510050", EntrustAmount = 10000, LockDirection = '1' });
            }
            finally
            {
                IoC.GetInstance = before;
            }
        }

        [Fact]
        public void ACoveredLockGoesOutOnTheFundAccountAndComesBackWithItsOrderNumber()
        {
            var counter = new CoveredCounter();

            var response = Lock(counter);

            Assert.Equal("100001", counter.Sent.FundAccount);
            Assert.Equal("300001", counter.Sent.FundAccountOpt);
            Assert.Equal(10000, counter.Sent.EntrustAmount);
            Assert.False(response.HasError);
            Assert.Equal(42, response.EntrustNo);
        }

        [Fact]
        public void ARefusedCoveredLockIsReportedAsAnError()
        {
            var response = Lock(new CoveredCounter { Error = "not enough shares" });

            Assert.True(response.HasError);
            Assert.Equal("not enough shares", response.ErrorInfo);
        }
    }
}
