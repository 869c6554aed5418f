using System.Collections.Generic;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Xunit;

namespace PTrade.Tests.PTradeCore
{
    // Order panels ask the company of the account's counter (its node type) for counter-specific
    // rules; the standard company answers for every node without its own.
    public class CompanyServiceTests
    {
        private static ICompany CompanyOf(NodeType node)
        {
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? CoreGlobal.Global : null;
            try
            {
                return CompanyService.Instance.GetCompany(new SecuUser { NodeType = node });
            }
            finally
            {
                IoC.GetInstance = before;
            }
        }

        [Fact]
        public void TheCounterOfTheAccountChoosesTheCompany()
        {
            Assert.IsType<O32Company>(CompanyOf(NodeType.O32));
            Assert.IsType<USTCompany>(CompanyOf(NodeType.UST));
            Assert.IsType<HSCompany>(CompanyOf(NodeType.UF20));
            Assert.IsType<HSCompany>(CompanyService.Instance.GetCompany(null));
        }

        [Fact]
        public void ANewShareIsSubscribedUpToItsCeilingWithinTheQuotaOfItsBoard()
        {
            var company = CompanyOf(NodeType.UF20);
            var quota = new PurchaseQuotaQryResponse { EnableAmount = 8000, StibEnableQuota = 3500 };

            // A '1' at position 25 of the code's control string marks a STAR-market share.
            Assert.Equal(3500, company.GetNewStockSubscribeAmount(new NewStockQryResponse { StkcodeCtrlStr = new string('0', 24) + "1", HighAmount = 5000 }, quota));
            Assert.Equal(5000, company.GetNewStockSubscribeAmount(new NewStockQryResponse { StkcodeCtrlStr = "1", HighAmount = 5000 }, quota));
            Assert.Equal(1000, company.GetNewStockSubscribeAmount(new NewStockQryResponse { StkcodeCtrlStr = "", HighAmount = 1000 }, quota));
        }

        [Fact]
        public void TheDefaultOrderAmountNeverExceedsWhatCanBeTraded()
        {
            var company = CompanyOf(NodeType.UF20);

            Assert.Equal(100, company.SetDefaultEntrustAmount(1000, 100));
            Assert.Equal(50, company.SetDefaultEntrustAmount(50, 100));
            Assert.Equal(0, company.SetDefaultEntrustAmount(null, 100));
            Assert.Equal(0, company.SetDefaultEntrustAmount(-1, 100));
        }

        // A Hong Kong price steps by the band it lies in; a price at the top end of the highest band
        // takes that band's step.
        [Fact]
        public void AHongKongPriceAtTheTopOfTheBandsTakesTheStepOfTheHighestBand()
        {
            var company = CompanyOf(NodeType.UF20);
            var bands = new List<HKPriceQryResponse>
            {
                new HKPriceQryResponse { BeginPrice = 0.01, EndPrice = 0.25, StepPrice = 0.001 },
                new HKPriceQryResponse { BeginPrice = 0.25, EndPrice = 0.5, StepPrice = 0.005 },
            };

            Assert.Equal(0.001, company.GetHKEntrustPriceInterval(bands, 0.2), 6);
            Assert.Equal(0.005, company.GetHKEntrustPriceInterval(bands, 0.5), 6);
        }
    }
}
