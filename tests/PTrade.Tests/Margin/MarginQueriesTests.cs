using System;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.Margin
{
    // 033's margin query screens (WPF plug-ins, followed through their code) make their calls through
    // the credit account's trade API: here the account 10002 that LoginHelper.CreditLogin logs in on
    // the shipped settings (UFTApi), against the T2 stand-in's credit book and the account's lines of
    // its data file.
    public class MarginQueriesTests
    {
        /// <summary>A financed buy of 600000 at its last price, which fills: a compact of the account.</summary>
        private static EntrustResponse FinancedBuy(CreUser credit)
        {
            var order = TradeDataTests.Answer(credit.Api.MarginEntrust(new MarginEntrustRequest(credit)
            {
                ExchangeType = "1", StockCode = "600000", EntrustAmount = 100, EntrustPrice = 10.5, EntrustBs = '1', EntrustProp = "0", EntrustType = '6'
            }));
            Assert.False(order.HasError, order.ErrorInfo);
            return order.Response;
        }

        // QueryMarginContractViewModel and QueryUnClearSecurityViewModel list the compacts;
        // QueryMarginCompactApplyViewModel takes rule 103's term, applies for a listed compact and lists
        // it again as extended.
        [Fact]
        public void AFinancedBuyIsACompactThatAnApplyExtends()
        {
            var credit = Login.LoginTests.CreditLogIn();
            TradeDataTests.Run(() =>
            {
                var order = FinancedBuy(credit);
                var compact = Assert.Single(TradeDataTests.Answer(credit.Api.QueryMarginCompact(new MarginCompactQryRequest(credit))).Result, c => c.EntrustNo == order.EntrustNo);
                Assert.Equal(('0', '0', 1050d, 1050d), (compact.CompactType, compact.CompactStatus, compact.BusinessBalance, compact.RealCompactBalance));

                var rule = TradeDataTests.Answer(credit.Api.QueryMarginCompactRule(new MarginCompactRuleQryRequest(credit) { Status = '1' })).Result.Single(r => r.RuleId == 103);
                MarginCompactApplyRequest Apply(string id) => new MarginCompactApplyRequest(credit) { CompactIdStr = id, ExchangeType = compact.ExchangeType, OpenDate = compact.OpenDate, ContractApplyDays = rule.ChkValue };
                var apply = TradeDataTests.Answer(credit.Api.MarginCompactApply(Apply(compact.CompactId)));
                Assert.False(apply.HasError, apply.ErrorInfo);
                var applied = TradeDataTests.Answer(credit.Api.QueryMarginCompactApply(new MarginCompactApplyQryRequest(credit))).Result.Single(c => c.CompactId == compact.CompactId);
                var end = DateTime.ParseExact(TradeDataTests.Today.ToString(), "yyyyMMdd", null).AddDays(2 * rule.ChkValue).ToString("yyyyMMdd");
                Assert.Equal(('1', end), (applied.CompactPostponeStatus, applied.RetEndDate.ToString()));
                return 0;
            });
        }

        // With PTrade on, QueryMarginContractViewModel's compact list reads each compact's balance and debt left.
        [Fact]
        public void UnderPTradeTheCompactListReadsEachCompactsBalanceAndDebt()
        {
            var credit = Login.LoginTests.CreditLogInOnPTrade();
            TradeDataTests.Run(() =>
            {
                var order = FinancedBuy(credit);
                var compact = Assert.Single(TradeDataTests.Answer(credit.Api.QueryMarginCompact(new MarginCompactQryRequest(credit))).Result, c => c.EntrustNo == TradeApi.OrderReturnsTests.Number(order.EntrustNo));
                Assert.Equal((1050d, 1050d, 1050d), (compact.BusinessBalance, compact.RealCompactBalance, compact.TotalDebit));
                return 0;
            });
        }

        // A cash repayment (the repay panel's) is a movement of the funds that the capital flow, its
        // history and the cash flow list, and a change of the debts that the debt change screens list,
        // paid to the open compacts.
        [Fact]
        public void ACashRepaymentIsListedAmongTheFlowsAndTheDebtChanges()
        {
            var credit = Login.LoginTests.CreditLogIn();
            TradeDataTests.Run(() =>
            {
                FinancedBuy(credit);
                var repay = TradeDataTests.Answer(credit.Api.MarginCashReturn(new MarginCashReturnRequest(credit) { MoneyType = "0", OccurBalance = 1000 }));
                Assert.False(repay.HasError, repay.ErrorInfo);

                var flows = TradeDataTests.Answer(credit.Api.QueryCapitalFlow(new CapitalFlowQryRequest(credit))).Result;
                var flow = flows.Single(f => f.SerialNo == repay.Response.EntrustNo);
                Assert.Equal(-1000, flow.OccurBalance);
                var history = TradeDataTests.Answer(credit.Api.QueryHisCapitalFlow(new HisCapitalFlowQryRequest(credit) { MoneyType = "0", BeginDate = TradeDataTests.Today, EndDate = TradeDataTests.Today }));
                Assert.Contains(history.Result, f => f.SerialNo.ToString() == repay.Response.EntrustNo && f.PostBalance == flow.PostBalance);
                var cash = TradeDataTests.Answer(credit.Api.QueryCashFlow(new CashFlowQryRequest(credit) { StartDate = TradeDataTests.Today, EndDate = TradeDataTests.Today }));
                Assert.Equal(flows.Count, cash.Result.Count);

                var changes = TradeDataTests.Answer(credit.Api.QueryMarginDebtsChange(new MarginDebtsChangeQryRequest(credit)));
                Assert.Equal(-1000, changes.Result.Where(c => c.DebtSerialNo == repay.Response.EntrustNo).Sum(c => c.ChangeAmount), 6);
                var his = TradeDataTests.Answer(credit.Api.QueryMarginHisDebtsChange(new MarginDebtsChangeHisQryRequest(credit) { BeginDate = TradeDataTests.Today, EndDate = TradeDataTests.Today }));
                Assert.Equal(changes.Result.Count, his.Result.Count);
                return 0;
            });
        }

        // QueryMarginHisEntrustViewModel, QueryMarginHisDealViewModel and QueryMarginDeliverViewModel
        // ask for the days they show: the day's filled order is among each.
        [Fact]
        public void TheHistoryOrdersDealsAndDeliveryOrdersListTheDaysFill()
        {
            var credit = Login.LoginTests.CreditLogIn();
            TradeDataTests.Run(() =>
            {
                var order = FinancedBuy(credit);
                var orders = TradeDataTests.Answer(credit.Api.QueryMarginHisEntrust(new MarginHisEntrustQryRequest(credit) { StartDate = TradeDataTests.Today, EndDate = TradeDataTests.Today, AssetProp = credit.AssetProp }));
                Assert.Contains(orders.Result, o => o.EntrustNo == order.EntrustNo && o.EntrustStatus == '8' && o.EntrustType == '6');
                var deals = TradeDataTests.Answer(credit.Api.QueryHisDeal(new HisDealQryRequest(credit) { StartDate = TradeDataTests.Today, EndDate = TradeDataTests.Today }));
                Assert.Contains(deals.Result, d => d.BusinessAmount == 100 && d.BusinessBalance == 1050);
                var delivery = TradeDataTests.Answer(credit.Api.QueryDeliveryOrder(new DeliveryOrderQryRequest(credit) { StartDate = TradeDataTests.Today, EndDate = TradeDataTests.Today, DeliverType = '1' }));
                Assert.Contains(delivery.Result, d => d.EntrustNo == order.EntrustNo && d.OccurAmount == 100);
                Assert.Empty(TradeDataTests.Answer(credit.Api.QueryHisDeal(new HisDealQryRequest(credit) { StartDate = 20000101, EndDate = 20000102 })).Result);
                return 0;
            });
        }

        // QueryMarginEnSloSecuViewModel, QueryMarginCollateraViewModel, QueryMarglorneVexViewModel and
        // QueryMarginIndicatorViewModel list the account's credit lists of the data file with their rates.
        [Fact]
        public void TheCreditListsAnswerTheDataFilesStocksAndRates()
        {
            var credit = Login.LoginTests.CreditLogIn();
            TradeDataTests.Run(() =>
            {
                var slo = TradeDataTests.Answer(credit.Api.QueryMarginEnSloSecu(new MarginEnSloSecuRequest(credit))).Result.Single(s => s.StockCode == "600000");
                Assert.Equal(0.5, slo.SloRatio);
                Assert.True(slo.EnableAmount > 0 && slo.EnableAmount <= 100000);
                var collateral = TradeDataTests.Answer(credit.Api.QueryMarglorneVexInfo(new MarglorneVexInfoQryRequest(credit))).Result;
                Assert.Equal(new[] { ("600000", 0.70), ("000001", 0.65), ("510050", 0.90) }, collateral.Select(c => (c.StockCode, c.AssureRatio)));
                var targets = TradeDataTests.Answer(credit.Api.QueryMarginTargetStockInfo(new MarginTargetStockInfoQryRequest(credit)));
                Assert.Equal(new[] { ("600000", 1.0, 0.5), ("000001", 1.0, 0.5) }, targets.Result.Select(t => (t.StockCode, t.FinRatio, t.SloRatio)));
                Assert.Single(TradeDataTests.Answer(credit.Api.QueryMarginIndicator(new MarginIndicatorRequest(credit))).Result);
                return 0;
            });
        }

        // MarginQuoteViewModel applies for a quota adjustment (MarginQuoteAdjustViewModel), lists it and
        // withdraws it (MarginQuoteAdjustQryViewModel).
        [Fact]
        public void AQuotaAdjustmentIsListedUntilWithdrawn()
        {
            var credit = Login.LoginTests.CreditLogIn();
            TradeDataTests.Run(() =>
            {
                var apply = TradeDataTests.Answer(credit.Api.MarginQuoteAdjust(new MarginQuoteAdjustRequest(credit) { AdjustType = 0, FinApplyQuota = 50000 }));
                Assert.False(apply.HasError, apply.ErrorInfo);
                MarginQuoteAdjustQryResponse Listed() => TradeDataTests.Answer(credit.Api.QueryMarginQuoteAdjust(new MarginQuoteAdjustQryRequest(credit))).Result.Single(q => q.SerialNo == apply.Response.SerialNo);
                Assert.Equal(("0", 50000d), (Listed().CrquotaStatus, Listed().FinApplyQuota));
                MarginQuoteAdjustWithdrawRequest Withdraw() => new MarginQuoteAdjustWithdrawRequest(credit) { SerialNo = apply.Response.SerialNo };
                var withdraw = TradeDataTests.Answer(credit.Api.MarginQuoteAdjustWithdraw(Withdraw()));
                Assert.Equal((false, 0), (withdraw.HasError, withdraw.Response.ErrorNo));
                Assert.Equal("4", Listed().CrquotaStatus);
                return 0;
            });
        }

        // MarginOnlineVoteViewModel lists the meetings and a meeting's motions, and votes as
        // MarginOnlineVoteListViewModel does (on the Shenzhen meeting a credit order of the meeting, on the
        // Shanghai one, the data file's M0002, a Secuprt order naming it; the motion as its price); the vote
        // results and their history list it, and so do the Shenzhen and Shanghai vote lists
        // (QueryMarginSZVoteEntrustViewModel, QueryMarginSHVoteEntrustViewModel).
        [Fact]
        public void AnOnlineVoteIsKeptAndListedAmongTheResults()
        {
            var credit = Login.LoginTests.CreditLogIn();
            TradeDataTests.Run(() =>
            {
                var meetings = TradeDataTests.Answer(credit.Api.QueryOnlineVoteInfo(new SecuVoteInfoRequest(credit))).Result;
                var meeting = meetings.Single(m => m.MeetingSeq == "M0001");
                var motions = TradeDataTests.Answer(credit.Api.QuerySecuVoteList(new SecuVoteListRequest(credit) { MeetingSeq = meeting.MeetingSeq })).Result;
                Assert.Equal(2, motions.Count);
                Reply<EntrustResponse> Vote(int votes) => TradeDataTests.Answer(credit.Api.MarginEntrustPriceStr(new MarginEntrustRequest(credit)
                {
                    ExchangeType = meeting.ExchangeType, StockCode = motions[1].EnRefcode.Split('|')[0], EntrustPrice = motions[1].VoteMotion, EntrustPriceStr = motions[1].VoteMotionStr,
                    EntrustAmount = votes, EntrustBs = '1', EntrustType = '9', MeetingSeq = meeting.MeetingSeq
                }));
                var vote = Vote(motions[1].EntrustAmount);
                Assert.False(vote.HasError, vote.ErrorInfo);

                var results = TradeDataTests.Answer(credit.Api.QueryOnlineVoteResult(new SecuVoteResultRequest(credit) { MeetingSeq = meeting.MeetingSeq }));
                Assert.Contains(results.Result, v => v.VoteInfo == motions[1].VoteInfo && v.BusinessAmount == motions[1].EntrustAmount);
                var history = TradeDataTests.Answer(credit.Api.QueryHisOnlineVoteResult(new SecuHisVoteResultRequest(credit) { BeginDate = TradeDataTests.Today, EndDate = TradeDataTests.Today }));
                Assert.Equal(results.Result.Count, history.Result.Count);
                var listed = TradeDataTests.Answer(credit.Api.QueryMarginEntrust(new MarginEntrustQryRequest(credit) { EnEntrustProp = "2", EntrustProp = "2" })).Result;
                Assert.Contains(listed, e => e.EntrustNo == vote.Response.EntrustNo && e.EntrustAmount == motions[1].EntrustAmount);

                var shanghai = meetings.Single(m => m.MeetingSeq == "M0002");
                var motion = TradeDataTests.Answer(credit.Api.QuerySecuVoteList(new SecuVoteListRequest(credit) { MeetingSeq = shanghai.MeetingSeq })).Result[0];
                var secuprt = TradeDataTests.Answer(credit.Api.SecuprtEntrustPriceStr(new SecuprtEntrustRequest(credit)
                {
                    ExchangeType = shanghai.ExchangeType, StockCode = motion.EnRefcode.Split('|')[0], EntrustPrice = motion.VoteMotion, EntrustPriceStr = motion.VoteMotionStr,
                    EntrustAmount = motion.EntrustAmount, EntrustBS = '1', CbpconferId = shanghai.MeetingSeq
                }));
                Assert.False(secuprt.HasError, secuprt.ErrorInfo);
                var shanghaiListed = TradeDataTests.Answer(credit.Api.QuerySecuprtEntrust(new SecuprtEntrustQryRequest(credit) { EnEntrustProp = "", EntrustProp = "" })).Result;
                Assert.Contains(shanghaiListed, e => e.EntrustNo.Split('&')[0] == secuprt.Response.EntrustNo.Split('&')[0] && e.EntrustAmount == motion.EntrustAmount);
                return 0;
            });
        }
    }
}
