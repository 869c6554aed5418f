using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.ProgrammaticT0;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using PTrade.Tests.Fakes;
using Xunit;

namespace PTrade.Tests.ProgrammaticT0
{
    // The T+0 service reads the account's schemes and their stocks from the counter and counts, per
    // stock, what a running detail still holds (reported less sold): the amount the T+0 screens
    // trade back against. Hidden details ('h') and finished ones hold nothing.
    public class T0TradeServiceTests
    {
        // The counter answers the scheme and detail queries.
        private static object SchemeCounter(string method, object[] args)
        {
            object result = null;
            if (method == "QueryStrategySchemeInfo")
            {
                result = Task.FromResult(new Reply<StrategySchemeInfoQryResponse>
                {
                    Result = new List<StrategySchemeInfoQryResponse> { new StrategySchemeInfoQryResponse { SchemeNo = "S1", StrategyNo = 7 } }
                });
            }
            else if (method == "QueryStrategySchemeDetail")
            {
                result = Task.FromResult(new Reply<StrategySchemeDetailQryResponse>
                {
                    Result = new List<StrategySchemeDetailQryResponse>
                    {
                        new StrategySchemeDetailQryResponse { SchemeCode = "600000", SchemeDetailStatus = '1', ReportAmount = 1000, SellAmount = 400 },
                        new StrategySchemeDetailQryResponse { SchemeCode = "000001", SchemeDetailStatus = '3', ReportAmount = 500 },
                        new StrategySchemeDetailQryResponse { SchemeCode = "000002", SchemeDetailStatus = 'h', ReportAmount = 800 },
                    }
                });
            }
            return result;
        }

        [Fact]
        public void SchemeHoldingsAreCountedFromTheCounterDetails()
        {
            var global = new Global();
            var events = new EventAggregator();
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? global : service == typeof(IEventAggregator) ? (object)events : null;
            try
            {
                global.SecuUser = new SecuUser { FundAccount = "71001", Api = new FakeApi<ISecuApi>(SchemeCounter).Api };
                var t0 = new T0TradeService();
                t0.QueryStrategyScheme().Wait();

                Assert.Equal(600, t0.GetSchemeAmount("600000"));
                Assert.Equal(0, t0.GetSchemeAmount("000001"));
                Assert.Equal(0, t0.GetSchemeAmount("000002"));
            }
            finally
            {
                IoC.GetInstance = before;
            }
        }
    }
}
