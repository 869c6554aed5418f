using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.StockBasket
{
    // The rows of 019's baskets beside stocks (BasketAutoImportViewModel's and BasketSimpleViewModel's
    // pieces, WPF tool plug-ins that Mono does not load): each test builds a row's request as its piece
    // does, with the fields the row carries, and sends it through the logged-in user's trade API as the
    // piece sends it; the counter books or refuses it as it does the same order of its own screen.
    public class BasketRowTests
    {
        /// <summary>Sends a request-numbered row and waits for its answer: the function number and the number
        /// of an order or a cancel, or the refusal (negative error number).</summary>
        private static (int FunctionNo, string No) Numbered(Func<int, int> send)
        {
            var answers = new ConcurrentDictionary<int, (int, string)>();
            int id = RequestId.New();
            OnEntrustResponse onEntrust = (response, functionNo, requestId) => answers[requestId] = (functionNo, response.EntrustNo);
            OnWithdrawResponse onWithdraw = (response, functionNo, requestId) => answers[requestId] = (functionNo, response.EntrustNo);
            OnErrorResponse onError = (code, info, functionNo, requestId) => answers[requestId] = (-code, info);
            UfxCallback.OnEntrustResponse += onEntrust;
            UfxCallback.OnWithdrawResponse += onWithdraw;
            UfxCallback.OnErrorResponse += onError;
            try
            {
                TradeDataTests.Run(() => send(id));
                Assert.True(SpinWait.SpinUntil(() => answers.ContainsKey(id), 20000), "the row got no answer");
                return answers[id];
            }
            finally
            {
                UfxCallback.OnEntrustResponse -= onEntrust;
                UfxCallback.OnWithdrawResponse -= onWithdraw;
                UfxCallback.OnErrorResponse -= onError;
            }
        }

        // A pledge row into the credit account (DoSur and FreezeAsync, side '1') freezes the shares in the
        // related cash account through the credit account's company, then commits them with the freeze's
        // serial, and 033's release of a freeze frees it.
        [Fact]
        public void APledgeRowsFreezeIsCommittedWithItsSerial()
        {
            var credit = Login.LoginTests.CreditLogIn();
            var secu = (SecuUser)TradeDataTests.Run(() => MultiAccountService.GetRelatedSecuUser(credit.ClientId));
            var company = TradeDataTests.Run(() => CompanyService.Instance.GetCompany(credit));
            Reply<MarginCollateralFrozeResponse> Freeze(int amount) => TradeDataTests.Call(() => company.SetCollateralFroze(new MarginCollateralFrozeRequest(secu)
            {
                ExchangeType = "1", StockAccount = secu.TradeData.StockAccountInfos.FirstOrDefault(e => e.ExchangeType == "1")?.StockAccount, StockCode = "600000", OccurAmount = amount
            }));
            var frozen = Freeze(100);
            Assert.False(frozen.HasError, frozen.ErrorInfo);

            var committed = Numbered(id => credit.Api.MarginAssureCommitAsync(new MarginAssureCommitRequest(credit)
            {
                StockCode = "600000", ExchangeType = "1", FundAccount = secu.FundAccount, FundAccountCrdt = credit.FundAccount, EntrustAmount = 100, EntrustBs = '1', EntrustProp = "0",
                AssetProp = credit.AssetProp, SerialNo = frozen.Response.SerialNo
            }, id));
            Assert.Equal(362302, committed.FunctionNo);
            MarginCollateralUnfrozeRequest Release(int serial) => new MarginCollateralUnfrozeRequest(secu) { OccurDate = TradeDataTests.Today, SerialNo = serial };
            var kept = Freeze(100).Response.SerialNo;
            Assert.False(TradeDataTests.Call(() => company.SetCollateralUnfroze(Release(kept))).HasError);
        }

        // A scheme row's withdraw (WithdrawStrategyScheme) stops a scheme 063's dialog made: its detail is
        // withdrawn.
        [Fact]
        public void AStrategySchemeRowWithdrawsTheScheme()
        {
            var secu = Login.LoginTests.LogIn();
            var scheme = TradeDataTests.Call(() => secu.Api.StrategySchemeEntrust(new StrategySchemeEntrustRequest(secu)
            {
                StrategyNo = 601, InitDate = secu.InitDate, SchemeCodeInfos = { new DayTradeStrategySchemeCodeInfo { SchemeCode = "000001", ExchangeType = "2", ReportAmount = 100, EntrustBS = '1' } }
            })).Response.SchemeNo;
            Reply<StrategySchemeWithdrawResponse> Withdraw() => TradeDataTests.Call(() => secu.Api.StrategySchemeWithdraw(new StrategySchemeWithdrawRequest(secu) { SchemeNo = scheme }));

            var withdrawn = Withdraw();

            Assert.False(withdrawn.HasError, withdrawn.ErrorInfo);
            Assert.Equal('6', TradeDataTests.Call(() => secu.Api.QueryStrategySchemeDetail(new StrategySchemeDetailQryRequest(secu) { StrategyNo = 601 })).Result.Single(d => d.SchemeNo == scheme).SchemeDetailStatus);
        }

        // The auto import's bond rows that name what they answer by its number alone (PTradeApi's): a quote
        // row on an inquiry row's number (BondInquiryQuoteEntrust) quotes on that inquiry, and a bid answer
        // row on a platform bid's number (BondBidAnsEntrust) deals at the bid's price.
        [Fact]
        public void TheBondQuoteAndBidAnswerRowsActOnWhatTheirNumbersName()
        {
            var secu = Login.LoginTests.LogInOnPTrade();
            var api = (PTradeApi)secu.Api;
            Stock.BondTradeTests.Hold(secu, 300);
            var inquiry = TradeDataTests.Call(() => api.BondInquiryEntrust(new BondInquiryEntrustRequest(secu)
            {
                StockCode = "019547", EntrustAmount = 300, TraderId = "T001", BondInvestorId = "I001", AnonymousFlag = '0', SettleType = "0", EntrustBs = '2'
            })).Response.EntrustNo;

            var quote = TradeDataTests.Call(() => api.BondInquiryQuoteEntrust(new BondInquiryQuoteEntrustRequest(secu) { EntrustAmount = 300, EntrustPrice = 100.05, ExecId = inquiry }));
            var answer = TradeDataTests.Call(() => api.BondBidAnsEntrust(new BondBidAnsEntrustRequest(secu) { OrigEntrustNo = "B1", EntrustAmount = 10, EntrustPrice = 100.2m, AnonymousFlag = '0' }));

            Assert.False(quote.HasError, quote.ErrorInfo);
            var reports = TradeDataTests.Call(() => CompanyService.Instance.GetCompany(secu).GetBondTradeBtTransInfos(new BondTradeBtTransInfoQryRequest(secu)));
            string No(string entrustNo) => entrustNo.Split('&')[0];
            var quoted = reports.Single(r => No(r.EntrustNo) == No(quote.Response.EntrustNo));
            Assert.Equal(("019547", '1', inquiry.Split('&')[0]), (quoted.StockCode, quoted.EntrustBS, No(quoted.QuoteReqId)));
            Assert.False(answer.HasError, answer.ErrorInfo);
            var dealt = TradeDataTests.Call(() => CompanyService.Instance.GetCompany(secu).GetBondTradeEntrustInfos("")).Single(e => No(e.EntrustNo) == No(answer.Response.EntrustNo));
            Assert.Equal(('8', 100.2), (dealt.EntrustStatus, dealt.BusinessPrice));
        }

        // The repo cancel rows: a Shanghai repo order of the repo panel, which deals at once as a Shenzhen one does,
        // is no longer cancelled by SecuBprWithdraw; a Shenzhen one is, by ExtfinWithdraw (PTradeApi's), while its
        // renewal awaits its confirm.
        [Fact]
        public void TheRepoCancelRowsCancelARenewalAwaitingItsConfirmAndNoDealtRepo()
        {
            var secu = Login.LoginTests.LogInOnPTrade();
            var api = (PTradeApi)secu.Api;
            var shanghai = TradeDataTests.Call(() => api.SecuBprBpnEntrust(new SecuBprEntrustRequest(secu)
            {
                ExchangeType = "1", StockCode = "204001", EntrustAmount = 100, EntrustBs = '1', EntrustProp = "0", ExpireYearRate = 0.02m, OppoTraderId = "T901", TraderId = "T001", RepurchaseDate = 20261215
            })).Response.EntrustNo;
            var contract = TradeDataTests.Call(() => api.ExtfinBpnEntrust(new ExtfinBpnEntrustRequest(secu)
            {
                ExchangeType = "2", StockCode = "131810", EntrustAmount = 100, EntrustBs = '1', ExpireYearRate = 1.5, OppoTraderId = "T901", OppoAgency = "B001", TraderId = "T001"
            })).Response.EntrustNo.Split('&')[0];
            var shenzhen = TradeDataTests.Call(() => secu.Api.ExtfinCbsEntrust(new ExtfinCbsEntrustRequest(secu) { OrigReportId = contract, EntrustBs = '1' })).Response.EntrustNo;
            Reply<SecuBprWithdrawResponse> CancelShanghai() => TradeDataTests.Call(() => secu.Api.SecuBprWithdraw(new SecuBprWithdrawRequest(secu) { EntrustNo = shanghai, ExchangeType = "1" }));
            Reply<ExtfinWithdrawResponse> CancelShenzhen() => TradeDataTests.Call(() => secu.Api.ExtfinWithdraw(new ExtfinWithdrawRequest(secu) { EntrustNo = shenzhen, ExchangeType = "2" }));

            Assert.True(CancelShanghai().HasError);
            Assert.False(CancelShenzhen().HasError);
            Assert.Equal('8', TradeDataTests.Call(() => secu.Api.QuerySecuBprEntrust(new SecuBprEntrustQyrRequest(secu))).Result.Single(e => e.EntrustNo == shanghai).BprsrcStatus);
        }

        // A third-board cancel row (ThirdBoardWithdraw, OnThirdTradeWithdraw; PTradeApi's) cancels a
        // third-board row's order under its request id.
        [Fact]
        public void AThirdBoardCancelRowCancelsAThirdBoardOrder()
        {
            var secu = Login.LoginTests.LogInOnPTrade();
            var api = (PTradeApi)secu.Api;
            var order = Numbered(id => api.ThirdBoardEntrustAsync(new EntrustRequest(secu) { ExchangeType = "9", StockCode = "430001", EntrustAmount = 1000, EntrustPrice = 4.0, EntrustBs = EntrustBs.Buy, EntrustProp = "0" }, id));

            var cancelled = Numbered(id => api.ThirdBoardWithdrawAsync(new WithdrawRequest(secu) { EntrustNo = order.No, ExchangeType = "9" }, id));

            Assert.Equal((362214, order.No.Split('&')[0]), (cancelled.FunctionNo, cancelled.No.Split('&')[0]));
        }

        // The lending rows (RefStkLendEntrust, RefStkWithdrawEntrust) send 040's lending order with their
        // term and business code, and its cancel.
        [Fact]
        public void ALendingRowsCancelRowCancelsIt()
        {
            var secu = Login.LoginTests.LogInOnPTrade();
            var api = (PTradeApi)secu.Api;
            var lent = TradeDataTests.Call(() => api.RefStkLendAsync(new RefStkLendRequest(secu) { ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, RefTerm = 14, RefbaseRate = 1.5, RefbusiCode = "1" }));
            Reply<RefLendWithdrawResponse> Cancel() => TradeDataTests.Call(() => api.RefLendWithdraw(new RefLendWithdrawRequest(secu) { EntrustNo = lent.Response.EntrustNo }));

            Assert.False(lent.HasError, lent.ErrorInfo);
            Assert.False(Cancel().HasError);
        }

        // An option covered transfer row (OptionCoverTransfer) closes the account's short position at its
        // price, answered under its request id (a contract no other test trades, 10004003).
        [Fact]
        public void AnOptionCoveredTransferRowClosesTheShortPosition()
        {
            var option = Login.LoginTests.OptionLogIn();
            var open = Numbered(id => option.OptionApiService.EntrustAsync(new OptionEntrustRequest(option)
            {
                ExchangeType = "1", OptionCode = "10004003", EntrustAmount = 1, EntrustPrice = 0.05, EntrustBS = '2', EntrustOC = 'O', EntrustProp = "0"
            }, id));
            Assert.True(open.FunctionNo > 0, open.No);
            OptionCoveredCoverTransferRequest Transfer() => new OptionCoveredCoverTransferRequest(option) { PositionAmount = 1, OptionCode = "10004003", ExchangeType = "1", CoveredFlag = '1', EntrustPrice = 0.05 };

            var closed = Numbered(id => option.OptionApiService.OptionCoveredCoverTransferAsync(Transfer(), id));

            Assert.Equal(OptionCoveredCoverTransferRequest.FunctionNo, closed.FunctionNo);
        }

        // 018's multi-account tool: its fund tab's order and deal lists (MulAccountQueryOFEntrustViewModel,
        // MulAccountQueryOFDealViewModel, through HSCompany's combined Secuprt queries) list the counter's
        // Secuprt order of the account and its fill beside the trade data the tabs load first.
        [Fact]
        public void TheMultiAccountFundTabsListTheCountersSecuprtOrderAndItsFill()
        {
            var secu = Login.LoginTests.LogIn();
            var (no, orders, deals) = TradeDataTests.Run(() =>
            {
                var company = CompanyService.Instance.GetCompany(secu);
                var sent = TradeDataTests.Answer(secu.Api.SecuprtEntrust(new SecuprtEntrustRequest(secu) { ExchangeType = "1", StockCode = "501001", EntrustPrice = 1.2, EntrustAmount = 1000, EntrustBS = '1', EntrustProp = "2", AssetProp = secu.AssetProp }));
                // The tabs read the cached rows: the fill's deal return, a moment after the booking's, sets the row filled.
                TradeApi.OrderReturnsTests.Until(() => secu.TradeData.GetEntrustInfos(e => e.EntrustNo == sent.Response.EntrustNo).Any(e => e.EntrustStatus == '8'), "the fill did not reach the order's row");
                TradeDataTests.Answer(secu.TradeData.QueryEntrustInfo());
                TradeDataTests.Answer(secu.TradeData.QueryDealInfo());
                return (sent.Response.EntrustNo,
                    TradeDataTests.Answer(company.QuerySecuSecuprtCombEntrust(company.GetMulAccountOpenFundEntrustQueryFilter(), new SecuprtEntrustQryRequest(secu) { EnEntrustProp = "2" })),
                    TradeDataTests.Answer(company.QuerySecuSecuprtCombDeal(company.GetMulAccountOpenFundDealQueryFilter(), new SecuprtDealQryRequest(secu) { EnEntrustProp = "2" })));
            });

            Assert.Equal(('8', "501001"), (orders.Single(e => e.EntrustNo == no).EntrustStatus, orders.Single(e => e.EntrustNo == no).StockCode));
            Assert.Equal(1000, deals.Single(d => d.EntrustNo == no).BusinessAmount);
        }
    }
}
