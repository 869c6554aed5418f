using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.OTCSwap;
using Bribebex.TradeApi;
using PTrade.Tests.PTradeCore;
using Xunit;

namespace PTrade.Tests.Swap
{
    public class OTCSwapUnderlyCodeTests
    {
        // The ask price and add-contract panels (AddAskPriceViewModel) fill the service's
        // underlying codes as they open, and index them by the code the user picks.
        [Fact]
        public void TheOTCSwapUnderlyingCodesAreReadIntoTheServiceByCode()
        {
            var codes = OTC.OTCSwapServiceTests.AsOTCSwapUser(() =>
            {
                var service = new OTCSwapService();
                service.GetUnderlyCodeInfos();
                Assert.True(System.Threading.SpinWait.SpinUntil(() => service.UnderlyCodeDictionary.Count >= 2, 20000), "no codes");
                return service.UnderlyCodeDictionary;
            });

            Assert.Equal(('1', "沪市示例"), (codes["600000"].OptExchangeType, codes["600000"].OptUnderlyName));
            Assert.Equal('2', codes["000001"].OptExchangeType);
        }

        // A paged query whose page size is left at zero (a request that no user filled) ends: the
        // underlying codes come back once each, and the balance applies (none of these dates) empty.
        [Fact]
        public void ThePagedQueriesOfNoPageSizeEnd()
        {
            var (codes, applies) = OTC.OTCSwapServiceTests.AsOTCSwapUser(() =>
            {
                var user = (OTCSwapUser)CoreGlobal.Global.OTCSwapUser;
                return (Infrastructure.TradeDataTests.Answer(user.Api.OTCSwapUnderlyCodeQry(new OTCSwapUnderlyCodeQryRequest(user) { QueryRequestNum = 0 })),
                    Infrastructure.TradeDataTests.Answer(user.Api.OTCSwapBalanceApplyQry(new OTCSwapBalanceApplyQryRequest(user) { QueryRequestNum = 0, BeginDate = 20000101, EndDate = 20000102 })));
            });

            Assert.False(codes.HasError, codes.ErrorInfo);
            Assert.Contains(codes.Result, c => c.OptUnderlyCode == "600000");
            Assert.Equal(codes.Result.Count, codes.Result.Select(c => c.OptUnderlyCode).Distinct().Count());
            Assert.False(applies.HasError, applies.ErrorInfo);
            Assert.Empty(applies.Result);
        }

        // The ask price panel (AddAskPriceViewModel.OnOK) sends its ask price, which the ask price
        // list (QueryOTCAskPriceViewModel) reads back through the service, today's by default.
        [Fact]
        public void OTCSwapAskPricesAreKeptAndListedAndOneOfAmountZeroIsRefused()
        {
            OTC.OTCSwapServiceTests.AsOTCSwapUser(() =>
            {
                var user = (OTCSwapUser)CoreGlobal.Global.OTCSwapUser;
                int today = Infrastructure.TradeDataTests.Today;
                string Ask(char exchangeType, string code, double amount)
                {
                    var reply = Infrastructure.TradeDataTests.Answer(user.Api.OTCSwapAskPriceApply(new OTCSwapAskPriceApplyRequest(user)
                    {
                        OptExchangeType = exchangeType, OptUnderlyCode = code, OccurBalance = 100000, OccurAmount = amount, EquityPosition = OTCSwapService.Instance.InitialEquityPositions()[0].Key[0], BeginDate = today, EndDate = today
                    }));
                    return reply.HasError ? null : reply.Response.OptquoteNo;
                }
                Assert.Null(Ask('1', "600000", 0));
                string first = Ask('1', "600000", 5000), second = Ask('2', "000001", 3000);

                var service = new OTCSwapService();
                Assert.Null(Infrastructure.TradeDataTests.Answer(service.RefreshAskPriceInfos(today, today).ContinueWith(t => t.Exception)));
                var listed = service.AskPriceInfos.Where(a => a.OptquoteNo == first || a.OptquoteNo == second).Select(a => (a.OptUnderlyCode, a.OccurAmount, a.OptquoteStatus)).ToList();
                Assert.Equal(new[] { ("600000", 5000.0, '0'), ("000001", 3000.0, '0') }, listed);
                return 0;
            });
        }
    }
}
