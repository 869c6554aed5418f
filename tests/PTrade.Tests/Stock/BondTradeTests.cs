using System.Linq;
using System.Reflection;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.Stock
{
    // 074's group Bond (WPF plug-ins, followed through the code): each screen's calls as it makes them
    // for the user the login gives, on its trade API and the T2 stand-in, which keeps the platform's
    // traders, investors and quotes in its data file and the account's orders in its book.
    public class BondTradeTests
    {
        private const string Bond = "019547";

        private static ICompany Company(SecuUser secu) => TradeDataTests.Run(() => CompanyService.Instance.GetCompany(secu));

        private static BondTradeEntrustQryResponse Listed(SecuUser secu, string no) =>
            TradeDataTests.Call(() => Company(secu).GetBondTradeEntrustInfos("")).Single(e => e.EntrustNo == no);

        // BondEntrustPanel.OnOpened (its own loads are private to a WPF plug-in, so through the calls they make): the
        // trader dictionary of the trader query, this side's one trader (HSCompany.GetThisSideBondTraders), and its
        // agency's investors.
        private static (ExtuserBondTraderQryResponse Trader, ExtuserBondInvestorInfoQryResponse Investor) Side(SecuUser secu)
        {
            secu.TradeData.BondTraderDictionary = TradeDataTests.Call(() => secu.Api.ExtuserBondTraderQry(new ExtuserBondTraderQryRequest(secu))).Result.ToDictionary(t => t.TraderId);
            var trader = Assert.Single(Company(secu).GetThisSideBondTraders());
            var investors = TradeDataTests.Call(() => secu.Api.ExtuserBondInvestorInfoQry(new ExtuserBondInvestorInfoQryRequest(secu) { AgencyNo = trader.AgencyNo }));
            Assert.False(investors.HasError, investors.ErrorInfo);
            return (trader, investors.Result[0]);
        }

        // The click panel's order (BondClickEntrustPanelViewModel.Entrust), a buy under the platform's
        // quotes, for its default trader and investor.
        private static Reply<BondClickEntrustResponse> Click(SecuUser secu, int amount)
        {
            var (trader, investor) = Side(secu);
            return TradeDataTests.Call(() => secu.Api.BondClickEntrust(new BondClickEntrustRequest(secu)
            {
                ExchangeType = "1", StockCode = Bond, EntrustAmount = amount, EntrustPrice = 99.5, EntrustBs = '1', TraderId = trader.TraderId, AgencyNo = trader.AgencyNo,
                BondInvestorId = investor.BondInvestorId, BondInvestorType = investor.BondInvestorType, AnonymousFlag = '0'
            }));
        }

        // A buy of the bond by the stock order panel (SecuUser.BatchEntrust) at its last price, which fills at once: a holding the bond panels may sell.
        internal static void Hold(SecuUser secu, int amount) => Assert.Equal(1, TradeDataTests.Call(() => secu.BatchEntrust(new[] { new EntrustRequest(secu)
        {
            ExchangeType = "1", StockCode = Bond, EntrustAmount = amount, EntrustPrice = 100.00, EntrustBs = EntrustBs.Buy, EntrustProp = "0"
        } })).Response.SuccessNum);

        // As the panels open: the bond order panels' settle types (BondEntrustPanel.InitSettleTypes, by
        // their filter tokens), the repo panels' order types, and the bond trade cancel screen's tabs
        // (TradeHelper.GetSettingMenuPlugin, by its menu type's token): each list the shipped files give.
        [Fact]
        public void TheBondPanelsFindTheirSettleAndOrderTypesAndTheCancelScreenItsTabsInTheShippedSettings()
        {
            var stock = typeof(Bribebex.PTrade.Stock.ViewModels.BondTradeCancelViewModel).Assembly;
            string Token(string type, string name) => (string)stock.GetType("Bribebex.PTrade.Stock." + type).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var config = PTradeCore.CoreGlobal.Global.SystemConfig;
            var settleTypes = config["PConfigNodePath/BourseInfo"]["PConfigNodePath/SettleType"].Items;
            var menuType = (string)stock.GetType("Bribebex.PTrade.Stock.StringTable").GetMethod("Get", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { 17206 });
            var cancelScreen = PTradeCore.CoreGlobal.Global.MenuConfig["Scene"].Items.SelectMany(g => g.Items).Single(i => i.GetAttribute("type") == menuType);

            Assert.All(new[] { Token("PArgus", "BondSettleTypes"), Token("PArgus", "BondBoundSettleTypes") }, filter => Assert.Contains(settleTypes, i => filter.Contains(i.Key)));
            Assert.Equal(new[] { "0", "0a" }, config["GlobalConfig"]["EntrustProp"].Items.Select(i => i.Key).Where(k => k == "0" || k == "0a"));
            Assert.Contains(config["Entrust"]["EntrustProp"].Items, i => i.Key == Token("EntrustPropEnum", "ed"));
            Assert.NotEmpty(cancelScreen.Items);
            Assert.All(cancelScreen.Items, i => Assert.True(Menu.Exports.Has(i.GetAttribute("type")), i.GetAttribute("type")));
        }

        // The click panel's order, listed in the group's order list (QueryBondTradeEntrustViewModel) and cancelled
        // from there.
        [Fact]
        public void AClickOrderIsListedInTheGroupsOrderListAndCancelledFromIt()
        {
            var secu = Login.LoginTests.LogIn();
            var sent = Click(secu, 100);
            var trader = Side(secu).Trader;
            Assert.False(sent.HasError, sent.ErrorInfo);
            var row = Listed(secu, sent.Response.EntrustNo);
            Assert.True(row.CanCancel);
            Assert.Equal((Bond, 100, trader.TraderId), (row.StockCode, row.EntrustAmount, row.TraderId));

            var cancel = TradeDataTests.Call(() => secu.Api.BondTradeWithdrawEnter(new BondTradeWithdrawEnterRequest(secu) { ExchangeType = row.ExchangeType, EntrustNo = row.EntrustNo, EntrustNoPrefix = row.EntrustNoPrefix }));

            Assert.False(cancel.HasError, cancel.ErrorInfo);
            Assert.Equal('6', Listed(secu, sent.Response.EntrustNo).EntrustStatus);
        }

        // The click reply screen (BondClickReplyEntrustViewModel) deals on a quote of the platform at
        // its price, the other side.
        [Fact]
        public void AClickReplyDealsOnTheQuoteItNames()
        {
            var secu = Login.LoginTests.LogIn();
            var (trader, investor) = Side(secu);
            var quote = TradeDataTests.Call(() => secu.Api.AssetSecuBondTradeEntrustHqQry(new AssetSecuBondTradeEntrustHqQryRequest(secu) { EntrustHqType = "15", EnEntrustProp = "H" })).Result[0];
            var deal = TradeDataTests.Call(() => secu.Api.BondClickComfirmEntrust(new BondClickRspEntrustRequest(secu)
            {
                StockCode = quote.StockCode, ExchangeType = quote.ExchangeType, EntrustAmount = 100, EntrustPrice = quote.EntrustPrice, EntrustBs = quote.EntrustBS == '1' ? '2' : '1',
                TraderId = trader.TraderId, AgencyNo = trader.AgencyNo, BondInvestorId = investor.BondInvestorId, BondInvestorType = investor.BondInvestorType,
                OppoTraderId = quote.TraderId, OppoBondInvestorId = quote.BondInvestorId, QuoteId = quote.QuoteId
            }));

            Assert.False(deal.HasError, deal.ErrorInfo);
            Assert.Equal(('8', 100, quote.EntrustPrice), (Listed(secu, deal.Response.EntrustNo).EntrustStatus, Listed(secu, deal.Response.EntrustNo).BusinessAmount, Listed(secu, deal.Response.EntrustNo).BusinessPrice));
        }

        // The consult panel's order with a counterparty is a trade report of the transaction list
        // (HSCompany.GetBondTradeBtTransInfos); the consult confirm screen accepts one (it deals), the
        // transaction screen (QueryBondBttransViewModel, PTradeApi's) refuses another (it is cancelled).
        [Fact]
        public void AConsultIsATradeReportThatAConfirmAcceptsOrRefuses()
        {
            var secu = Login.LoginTests.LogIn();
            var (trader, investor) = Side(secu);
            string Consult() => TradeDataTests.Call(() => secu.Api.BondConsultEntrust(new BondConsultEntrustRequest(secu)
            {
                ExchangeType = "1", StockCode = Bond, EntrustAmount = 200, EntrustPrice = 99.8, EntrustBs = '1', TraderId = trader.TraderId, AgencyNo = trader.AgencyNo,
                BondInvestorId = investor.BondInvestorId, BondInvestorType = investor.BondInvestorType, OppoTraderId = "T901", OppoAgency = "B001", OppoBondInvestorId = "I901"
            })).Response.EntrustNo;
            BondTradeBtTransInfoQryResponse Report(string no) => TradeDataTests.Call(() => Company(secu).GetBondTradeBtTransInfos(new BondTradeBtTransInfoQryRequest(secu) { TraderId = trader.TraderId, StockCode = Bond }))
                .Single(t => t.EntrustNo == no);
            string accepted = Consult(), refused = Consult();
            var report = Report(accepted);
            Assert.Equal(("T901", '0'), (report.OppoTraderId, report.BondTradeTransStatus));

            var accept = TradeDataTests.Call(() => secu.Api.BondConsultComfirmEntrust(new BondConsultComfirmEntrustRequest(secu)
            {
                ExecId = report.ExecId, TradeReportType = '2', ExchangeType = report.ExchangeType, TraderId = report.TraderId, StockCode = report.StockCode,
                EntrustAmount = report.EntrustAmount, EntrustPrice = report.EntrustPrice, EntrustBs = report.EntrustBS, TradeId = report.TradeId
            }));
            var ptrade = Login.LoginTests.LogInOnPTrade();
            var refuse = TradeDataTests.Call(() => ((PTradeApi)ptrade.Api).BondTradeRelconfirm(new BondTradeRelconfirmRequest(ptrade) { ExecId = Report(refused).ExecId, TradereportType = '3' }));

            Assert.False(accept.HasError, accept.ErrorInfo);
            Assert.False(refuse.HasError, refuse.ErrorInfo);
            Assert.Equal(('2', '3'), (Report(accepted).BondTradeTransStatus, Report(refused).BondTradeTransStatus));
            Assert.Equal(('8', '6'), (Listed(secu, accepted).EntrustStatus, Listed(secu, refused).EntrustStatus));
        }

        // The inquiry panel's inquiry is among the inquiry screen's offers; the inquiry reply screen
        // quotes on it (the quote names the inquiry) and cancels its quote.
        [Fact]
        public void AnInquiryTakesAQuoteThatItsReplyScreenCancels()
        {
            var secu = Login.LoginTests.LogIn();
            var (trader, investor) = Side(secu);
            Hold(secu, 300);
            var inquiry = TradeDataTests.Call(() => secu.Api.BondInquiryEntrust(new BondInquiryEntrustRequest(secu)
            {
                StockCode = Bond, EntrustAmount = 300, EntrustBs = '2', TraderId = trader.TraderId, AgencyNo = investor.AgencyNo, EntrustProp = "1",
                BondInvestorId = investor.BondInvestorId, BondInvestorType = investor.BondInvestorType, ExchangeType = "XQ|XH", AnonymousFlag = '0'
            }));
            Assert.False(inquiry.HasError, inquiry.ErrorInfo);
            Assert.Contains(TradeDataTests.Call(() => Company(secu).GetBondTradeEntrustInfos("1")), e => e.EntrustNo == inquiry.Response.EntrustNo);
            BondTradeBtTransInfoQryResponse[] Reports() => TradeDataTests.Call(() => Company(secu).GetBondTradeBtTransInfos(new BondTradeBtTransInfoQryRequest(secu) { EnEntrustProp = "2" })).ToArray();
            var asked = Reports().Single(r => r.EntrustNo == inquiry.Response.EntrustNo);

            var quote = TradeDataTests.Call(() => secu.Api.BondInquiryQuoteEntrust(new BondInquiryQuoteEntrustRequest(secu)
            {
                StockCode = asked.StockCode, EntrustAmount = 300, EntrustPrice = 100.05, EntrustBS = '1', TraderId = trader.TraderId, BondInvestorId = investor.BondInvestorId,
                EntrustProp = "000", QuoteReqId = asked.HSQuoteReqId == "" ? asked.QuoteReqId : asked.HSQuoteReqId, AgencyNo = investor.AgencyNo, BondInvestorType = investor.BondInvestorType,
                ExchangeType = asked.ExchangeType, ExecId = asked.ExecId
            }));
            Assert.False(quote.HasError, quote.ErrorInfo);
            var quoted = Reports().Single(r => r.EntrustNo == quote.Response.EntrustNo);
            Assert.Equal(inquiry.Response.EntrustNo, quoted.QuoteReqId);
            var cancel = TradeDataTests.Call(() => secu.Api.BondInquiryQuoteQrespEntrust(new BondInquiryQuoteQrespEntrustRequest(secu)
            {
                ExchangeType = quoted.ExchangeType, TraderId = quoted.TraderId, StockCode = quoted.StockCode, EntrustAmount = quoted.EntrustAmount, EntrustPrice = quoted.EntrustPrice,
                EntrustBS = '2', QuoteIdStr = quoted.QuoteId + "|", QuotereqId = quoted.QuoteReqId, EntrustProp = "2"
            }));

            Assert.False(cancel.HasError, cancel.ErrorInfo);
            Assert.Equal('6', Listed(secu, quote.Response.EntrustNo).EntrustStatus);
        }

        // The bid panel's bid joins the platform's bid book (QueryBondBidBookViewModel), whose answer
        // names a bid; the bid reply screen (BondBidReplyEntrustViewModel) deals on a bid at its price.
        [Fact]
        public void ABidJoinsTheBidBookAndTheBidsAreAnsweredAndDealt()
        {
            var secu = Login.LoginTests.LogIn();
            var (trader, investor) = Side(secu);
            Hold(secu, 400);
            var bid = TradeDataTests.Call(() => secu.Api.BondBidBookEntrust(new BondBidBookEntrustRequest(secu)
            {
                ExchangeType = "1", StockCode = Bond, EntrustAmount = 400, TraderId = trader.TraderId, BondInvestorId = investor.BondInvestorId, AgencyNo = trader.AgencyNo,
                BondInvestorType = investor.BondInvestorType, UpPrice = 100.3m, DownPrice = 99.9m, AnonymousFlag = '0'
            }));
            Assert.False(bid.HasError, bid.ErrorInfo);
            var book = TradeDataTests.Call(() => secu.Api.BondBidBookInfoQry(new BondBidBookInfoQryRequest(secu))).Result;
            Assert.Contains(book, b => b.BidId == bid.Response.EntrustNo && b.BidPreAmount == 400);
            var answer = TradeDataTests.Call(() => secu.Api.BondBidAskEntrust(new BondBidAskEntrustRequest(secu)
            {
                StockCode = book[0].StockCode, BidId = book[0].BidId, ExchangeType = book[0].ExchangeType, EntrustAmount = 100, EntrustProp = "ANSWER-BID"
            }));
            var quote = TradeDataTests.Call(() => secu.Api.BondBidCbpPriceHqQry(new BondBidCbpPriceQryRequest(secu) { EntrustHqType = "0", EntrustProp = "0", ExchangeType = "0", EntrustBS = '2' })).Result[0];
            var deal = TradeDataTests.Call(() => secu.Api.BondBidAnsEntrust(new BondBidAnsEntrustRequest(secu)
            {
                StockCode = quote.StockCode, EntrustAmount = 100, EntrustPrice = (decimal)quote.EntrustPrice, TraderId = trader.TraderId, BondInvestorId = investor.BondInvestorId,
                BidId = quote.BidId, ExchangeType = quote.ExchangeType, OrderNo = quote.OrderNo, AgencyNo = investor.AgencyNo, BondInvestorType = investor.BondInvestorType
            }));

            Assert.False(answer.HasError, answer.ErrorInfo);
            Assert.Equal((Bond, '2'), (Listed(secu, answer.Response.EntrustNo).StockCode, Listed(secu, answer.Response.EntrustNo).EntrustStatus));
            Assert.False(deal.HasError, deal.ErrorInfo);
            Assert.Equal(('8', quote.EntrustPrice), (Listed(secu, deal.Response.EntrustNo).EntrustStatus, Listed(secu, deal.Response.EntrustNo).BusinessPrice));
        }

        // The bond trade cancel screen's real-time list (QueryBondTradeBtjViewModel) shows a click
        // order under its business id, and its cancel, which names that id, withdraws it.
        [Fact]
        public void TheRealTimeListsCancelWithdrawsTheOrderItsRowNames()
        {
            var secu = Login.LoginTests.LogIn();
            var sent = Click(secu, 100);
            BondTradeBtjrealtimeQryResponse Row() => TradeDataTests.Call(() => secu.Api.BondTradeBtjrealtimeQry(new BondTradeBtjrealtimeQryRequest(secu))).Result.Single(d => d.BusinessId == sent.Response.EntrustNo);
            var cancel = TradeDataTests.Call(() => secu.Api.BondTradeCancelEntrust(new BondTradeCancelRequest(secu) { BusinessId = Row().BusinessId, Remark = "撤回" }));

            Assert.False(cancel.HasError, cancel.ErrorInfo);
            Assert.Equal('1', Row().BusinessCancelStatus);
        }

        // The Shenzhen repo panel's order (PTradeApi, which the panel and the transaction list need), a contract of
        // the contract list.
        private static (SecuUser Secu, ExtfinContractQyrResponse Contract) Repo()
        {
            var secu = Login.LoginTests.LogInOnPTrade();
            var sent = TradeDataTests.Call(() => ((PTradeApi)secu.Api).ExtfinBpnEntrust(new ExtfinBpnEntrustRequest(secu)
            {
                ExchangeType = "2", StockCode = "131810", EntrustAmount = 100, EntrustBs = '1', ExpireYearRate = 1.5, OppoTraderId = "T901", OppoAgency = "B001", TraderId = "T001"
            }));
            Assert.False(sent.HasError, sent.ErrorInfo);
            return (secu, Contract(secu, sent.Response.EntrustNo.Split('&')[0]));
        }

        private static ExtfinContractQyrResponse Contract(SecuUser secu, string reportId) =>
            TradeDataTests.Call(() => secu.Api.QueryExtfinContract(new ExtfinContractQyrRequest(secu) { EnContractStatus = "1" })).Result.Single(c => c.OrigReportID == reportId);

        // The contract list's new rate acts on the contract.
        [Fact]
        public void AShenzhenRepoContractTakesANewRate()
        {
            var (secu, contract) = Repo();
            var rate = TradeDataTests.Call(() => secu.Api.ExtfinCbsBprBpuEntrust(new ExtfinCbsBprBpuEntrustRequest(secu) { OrigReportId = contract.OrigReportID, ExpireYearRate = 1.7 }));

            Assert.False(rate.HasError, rate.ErrorInfo);
            Assert.Equal(1.7, Contract(secu, contract.OrigReportID).ExpireYearRate);
        }

        // The renewal list renews a contract, and the transaction list confirms the renewal, which then runs as a
        // contract in place of the one it renews.
        [Fact]
        public void AShenzhenRepoContractsConfirmedRenewalRunsAsAContract()
        {
            var (secu, contract) = Repo();
            var api = (PTradeApi)secu.Api;
            var listed = TradeDataTests.Call(() => secu.Api.QueryExtfinCbsBprBpt(new ExtfinCbsBprBptQyrRequest(secu))).Result.Single(c => c.OrigReportID == contract.OrigReportID);
            var renewal = TradeDataTests.Call(() => secu.Api.ExtfinCbsEntrust(new ExtfinCbsEntrustRequest(secu)
            {
                DateBack = 20261231, EntrustBalance = 1000, ExpireYearRate = 1.6, OriginalDate = listed.EntrustDate, OrigReportId = listed.OrigReportID, EntrustBs = '1'
            }));
            Assert.False(renewal.HasError, renewal.ErrorInfo);
            var report = TradeDataTests.Call(() => api.QueryExtfinTransinfo(new ExtfinTransinfoQyrRequest(secu) { EnTprtransStatus = "3" })).Result.Single(t => t.ExecId == renewal.Response.EntrustNo);
            var confirm = TradeDataTests.Call(() => api.ExtfinCbsConfirm(new ExtfinCbsConfirmRequest(secu) { ExchangeType = "2", TraderId = report.OppoTraderId, ExecId = report.ExecId, TprtransStatus = '1' }));

            Assert.False(confirm.HasError, confirm.ErrorInfo);
            var renewed = Contract(secu, renewal.Response.EntrustNo);
            Assert.Equal(('1', 1.6, '2'), (renewed.BrpContractStatus, renewed.ExpireYearRate, Contract(secu, contract.OrigReportID).BrpContractStatus));
        }

        // The repo order lends its principal (100 units of 100 of funds), which the funds give and the contract list
        // shows; the contract list's repurchase ends the contract and gives it back.
        [Fact]
        public void AShenzhenRepoContractIsRepurchased()
        {
            double Funds(SecuUser user) => TradeDataTests.Call(() => user.Api.QueryCapital(new CapitalQryRequest(user))).Result[0].CurrentBalance;
            var before = Funds(Login.LoginTests.LogInOnPTrade());
            var (secu, contract) = Repo();
            var lent = Funds(secu);
            var repurchase = TradeDataTests.Call(() => secu.Api.ExtfinBprEntrust(new ExtfinBprEntrustRequest(secu) { OrigReportId = contract.OrigReportID, OriginalDate = contract.InitDate }));

            Assert.False(repurchase.HasError, repurchase.ErrorInfo);
            Assert.Equal((10000d, before - 10000), (contract.EntrustBalance, lent));
            Assert.Equal(('2', before), (Contract(secu, contract.OrigReportID).BrpContractStatus, Funds(secu)));
        }

        // The Shanghai repo panel's order is listed by the Query group's repo order screen
        // (QuerySecuBprEntrustViewModel) with its counterparty, rate and contract id, dealt at once as a reverse repo that
        // lends its principal; the list's buy-back (CbsBprBpf: property "3" and the listed contract's fields) gives it back,
        // and one naming a contract the account does not have is refused, lending nothing.
        [Fact]
        public void AShanghaiRepoOrderIsListedWithItsCounterpartyAndBoughtBack()
        {
            double Funds(SecuUser user) => TradeDataTests.Call(() => user.Api.QueryCapital(new CapitalQryRequest(user))).Result[0].CurrentBalance;
            var secu = Login.LoginTests.LogInOnPTrade();
            var before = Funds(secu);
            var sent = TradeDataTests.Call(() => ((PTradeApi)secu.Api).SecuBprBpnEntrust(new SecuBprEntrustRequest(secu)
            {
                ExchangeType = "1", StockCode = "204001", EntrustAmount = 100, EntrustBs = '1', EntrustProp = "0", ExpireYearRate = 0.02m, OppoTraderId = "T901", TraderId = "T001", RepurchaseDate = 20261215
            }));
            Assert.False(sent.HasError, sent.ErrorInfo);
            var lent = Funds(secu);

            var listed = TradeDataTests.Call(() => secu.Api.QuerySecuBprEntrust(new SecuBprEntrustQyrRequest(secu))).Result.Single(e => e.EntrustNo == sent.Response.EntrustNo);
            var back = TradeDataTests.Call(() => secu.Api.SecuBprBpnEntrust(new SecuBprEntrustRequest(secu)
            {
                ExchangeType = listed.ExchangeType, StockCode = listed.StockCode, RepurchaseDate = listed.RepurchaseDate, EntrustBalance = listed.ImpawnBalance, ExpireYearRate = listed.ExpireYearRate,
                EntrustBs = listed.EntrustBS, CbpconferId = listed.CbpconferID, OrigEntrustDate = listed.FirstExchdate, EntrustAmount = listed.ImpawnAmount, EntrustProp = "3",
                OppoAgency = listed.OppoAgency, OppoTraderId = listed.OppoTraderId, TraderId = listed.TraderId, AgencyNo = listed.AgencyNo, OrigCbpconferId = listed.OrigCbpconferID
            }));
            var unknown = TradeDataTests.Call(() => secu.Api.SecuBprBpnEntrust(new SecuBprEntrustRequest(secu)
            {
                ExchangeType = listed.ExchangeType, StockCode = listed.StockCode, EntrustBs = listed.EntrustBS, CbpconferId = "999999", EntrustAmount = listed.ImpawnAmount, EntrustProp = "3"
            }));

            Assert.Equal(("204001", "T901", 0.02m, 20261215, '8'), (listed.StockCode, listed.OppoTraderId, listed.ExpireYearRate, listed.RepurchaseDate, listed.BprsrcStatus));
            Assert.False(back.HasError, back.ErrorInfo);
            Assert.True(unknown.HasError);
            Assert.Equal((before - 10000, before), (lent, Funds(secu)));
        }

        // The Query group's bond and holding screens list the account's holdings: a bond bought (by
        // the stock order panel) as pledged in store, and the holdings as restricted shares and
        // shareholder quotas.
        [Fact]
        public void TheQueryGroupsBondAndHoldingScreensListTheAccountsHoldings()
        {
            var secu = Login.LoginTests.LogIn();
            var bought = TradeDataTests.Call(() => secu.Api.Entrust(new EntrustRequest(secu) { ExchangeType = "1", StockCode = Bond, EntrustAmount = 100, EntrustPrice = 100.00, EntrustBs = EntrustBs.Buy, EntrustProp = "0" }));
            Assert.False(bought.HasError, bought.ErrorInfo);

            var pledged = TradeDataTests.Call(() => secu.Api.QueryBondImpawn(new BondImpawnQryRequest(secu)));
            var limits = TradeDataTests.Call(() => secu.Api.QueryLimitInfo(new LimitInfoQryRequest(secu)));
            var quotas = TradeDataTests.Call(() => secu.Api.QueryLimitShareHolderQuote(new LimitShareHolderQuoteQryRequest(secu)));

            Assert.False(pledged.HasError, pledged.ErrorInfo);
            Assert.True(Assert.Single(pledged.Result, p => p.StockCode == Bond).StoreAmount >= 100);
            Assert.Contains(limits.Result, l => l.StockCode == "600000" && l.CurrentAmount > 0);
            Assert.Contains(quotas.Result, q => q.StockCode == Bond && q.CurrentAmount >= 100);
        }
    }
}
