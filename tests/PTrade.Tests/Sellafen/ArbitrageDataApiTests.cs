using System.Collections.Generic;
using Bribebex.PBOXFAST.ArbitrageTool.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using SELLAFEN;
using TORREBEX.WPF.Core;
using Xunit;
using EntrustBS = SELLAFEN.EntrustBS;
using EntrustStatus = SELLAFEN.EntrustStatus;

namespace PTrade.Tests.Sellafen
{
    // 062's DataApi is the data service that the arbitrage-tool plug-ins hand to the SELLAFEN modules:
    // the plug-ins forward the program's order reports to it, and it hands them on in the modules' terms.
    public class ArbitrageDataApiTests
    {
        private static readonly IEventAggregator events = new EventAggregator();

        // Runs a job with the program's global and event aggregator in the IoC container, as the start
        // sets them (the users read them when first created).
        private static T Run<T>(System.Func<T> job)
        {
            var global = PTradeCore.CoreGlobal.Global;
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? global : service == typeof(IEventAggregator) ? events : null;
            try
            {
                return job();
            }
            finally
            {
                IoC.GetInstance = before;
            }
        }

        [Fact]
        public void AnOrderReportReachesTheModulesInTheirTerms()
        {
            var api = Run(() => new DataApi { SecuUser = new SecuUser { FundAccount = "100001" } });
            var reports = new List<StockEntrustQueryResponse>();
            api.SecuEntrustReturn += reports.Add;

            api.UpdateSecuEntrust(new EntrustQryResponse { EntrustNo = "12", StockCode = "600570", EntrustBS = '2', EntrustStatus = '7', EntrustAmount = 300, BusinessAmount = 100 });

            var report = Assert.Single(reports);
            Assert.Equal("100001", report.AccountID);
            Assert.Equal(EntrustBS.Sell, report.EntrustBS);
            Assert.Equal(EntrustStatus.EntrustState_nt_partsuccess, report.EntrustStatus);
            Assert.Equal(100, report.BusinessAmount);
        }

        [Fact]
        public void AFailedCancelIsReportedAsACancelError()
        {
            var api = new DataApi();
            var errors = new List<StockErrorResponse>();
            api.SecuErrorResponse += errors.Add;

            api.OnSecuErrorResponse(-51, "refused", 362200, 9);
            api.OnSecuErrorResponse(-52, "refused", 333002, 10);

            Assert.Equal(StockRequestType.StockWithdrawEntrust, errors[0].RequestType);
            Assert.Equal(StockRequestType.StockEntrust, errors[1].RequestType);
            Assert.Equal(9, errors[0].RequestId);
        }
    }
}
