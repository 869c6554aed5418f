using System;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.OTCFund;
using Bribebex.TradeApi;
using PTrade.Tests.PTradeCore;
using Xunit;

namespace PTrade.Tests.OTC
{
    // 022's OTC fund screens beside the order panel, each through the call it makes on the logged-in
    // account's OTC fund service (its own OTCApi) or API, against the T2 stand-in, which sells the funds
    // of its data file's [otc] section (519001 and 519002 of company 98, 470001 of company 47).
    public class OTCScreensTests
    {
        private static T Run<T>(Func<OTCFundService, SecuUser, T> job)
        {
            var secu = Login.LoginTests.LogIn();
            return Infrastructure.TradeDataTests.Run(() =>
            {
                CoreGlobal.Global.SecuUser = secu;
                return job(new OTCFundService(), secu);
            });
        }

        // OTCFundViewModel as it opens (InitAsync, with the shipped OTCQuickOrderFundTypeConfig) reads the
        // fund companies, which name the screen's companies (and OTCFundDirectViewModel's product information
        // tab, QueryOTCProdInfoByUVViewModel, lists); its client-rights command adds the right that
        // the rights query then holds.
        [Fact]
        public void TheOTCScreenReadsTheFundCompaniesAndItsClientRightIsAdded()
        {
            var (companies, rights) = Run((service, secu) =>
            {
                var item = CoreGlobal.Global.SystemConfig.GetItem("OTCQuickOrderFundTypeConfig");
                var request = new ExtProdProdArgQryRequest(secu);
                Assert.Equal("", item.GetAttribute("ProdType") ?? "");
                var read = Infrastructure.TradeDataTests.Ok(service.Api.QueryExtProdProdArg(request));
                Assert.False(Infrastructure.TradeDataTests.Answer(service.AddClientRight(false)).HasError);
                return (read, Infrastructure.TradeDataTests.Ok(secu.Api.QueryClientRight(new ClientRightQryRequest(secu))));
            });

            Assert.Equal(new[] { ("47", "示例资管公司"), ("98", "示例基金公司") }, companies.Result.Select(c => (c.ProdtaNo, c.TaName)).OrderBy(c => c.Item1));
            Assert.Contains("E", rights.Response.ClientRights);
        }

        // OperatorMngViewModel: an operator added as its dialog adds one is listed under the number the
        // screen's commands use, and the stations its station dialog binds are listed back.
        [Fact]
        public void AnAddedOperatorIsListedWithTheStationsBoundToIt()
        {
            var name = "OP" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var (listed, stations) = Run((service, secu) =>
            {
                var added = Infrastructure.TradeDataTests.Ok(service.Api.AddOTCOperator(new OTCOperatorAddRequest(secu) { OperatorName = name, OpPassword = "123456", OperatorKind = '0' }));
                var station = new OTCOperatorStationQryResponse { NickName = "本机", PtAuthBindIpAddress = "127.0.0.1", AuthBindStation = "00-11-22-33-44-55" };
                Infrastructure.TradeDataTests.Ok(service.Api.SetOTCOperatorStation(new OTCOperatorStationSetRequest(secu) { OperatorNo = added.Response.OperatorNo, StationInfos = new[] { station }.ToList() }));
                return (Infrastructure.TradeDataTests.Ok(service.Api.QueryOTCOperator(new OTCOperatorQryRequest(secu))).Result.Single(o => o.OperatorName == name),
                    Infrastructure.TradeDataTests.Ok(service.Api.QueryOTCOperatorStation(new OTCOperatorStationQryRequest(secu) { OperatorNo = added.Response.OperatorNo })));
            });

            Assert.Matches("^[0-9]+$", listed.OperatorNo);
            Assert.Equal('0', listed.OperatorKind);
            Assert.Equal(("本机", "00-11-22-33-44-55"), (stations.Result.Single().NickName, stations.Result.Single().AuthBindStation));
        }

        // 操作员管理's status dialog (OperatorStatusSetViewModel, a WPF plug-in: its calls as it makes them) freezes an operator,
        // whom the screen's list then shows frozen ('1'); unfrozen, the operator is listed normal ('0') again.
        [Fact]
        public void TheStatusDialogFreezesAndUnfreezesAnOperatorAsTheListShows()
        {
            var (frozen, unfrozen, statuses) = Run((service, secu) =>
            {
                var no = Infrastructure.TradeDataTests.Ok(service.Api.AddOTCOperator(new OTCOperatorAddRequest(secu) { OperatorName = "冻结员", OpPassword = "246810", OperatorKind = '1' })).Response.OperatorNo;
                char Listed() => Infrastructure.TradeDataTests.Ok(service.Api.QueryOTCOperator(new OTCOperatorQryRequest(secu))).Result.Single(o => o.OperatorNo == no).OperStatus;
                var f = Infrastructure.TradeDataTests.Answer(service.Api.FreezeOTCOperator(new OTCOperatorFreezeRequest(secu) { OperatorNo = no }));
                var listed = Listed();
                var u = Infrastructure.TradeDataTests.Answer(service.Api.UnfreezeOTCOperator(new OTCOperatorUnfreezeRequest(secu) { OperatorNo = no }));
                return (f, u, new[] { listed, Listed() });
            });

            Assert.False(frozen.HasError, frozen.ErrorInfo);
            Assert.False(unfrozen.HasError, unfrozen.ErrorInfo);
            Assert.Equal(new[] { '1', '0' }, statuses);
        }

        // QueryOTCAccountViewModel lists the account's OTC account at each fund company; QueryOTCProdCodeViewModel
        // the funds, and QueryOTCUnitValueViewModel their unit values of the day; the order panel's conversions of
        // a fund (QueryOTCTransRelaViewModel's list) are the other funds of its company, and
        // QueryOTCSuperTransRelaViewModel's those of the other company. OTCFundViewModel finds every tab it asks the
        // container for (QueryOTCTransRelaViewModel among them) but the two behind its direct-connection setting.
        [Fact]
        public void TheAccountsFundsAndConversionsAreTheCounters()
        {
            var asked = Menu.Exports.AskedFor.Where(a => a.Value.Contains("Bribebex.PTrade.OTCFund.ViewModels.OTCFundViewModel")).Select(a => a.Key);
            Assert.Equal(new[] { "OTCAdjustQueryPlugin", "OTCMaxTranDetailQryPlugin" }, asked.Where(n => !Menu.Exports.Has(n)).OrderBy(n => n));
            var (accounts, funds, relations, super) = Run((service, secu) => (
                Infrastructure.TradeDataTests.Ok(service.Api.QuerySecumAcct(new SecumAcctQryRequest(secu))),
                Infrastructure.TradeDataTests.Ok(service.Api.QuerySecumProCode(new SecumProCodeQryRequest(secu), null)),
                Infrastructure.TradeDataTests.Ok(service.Api.QueryExtProdTransRela(new ExtProdTransRelaQryRequest(secu) { ProdtaNo = "98", ProdCode = "519001" })),
                Infrastructure.TradeDataTests.Ok(service.Api.QueryExtProdSuperTransRela(new ExtProdSuperTransRelaQryRequest(secu) { ProdtaNo = "98", ProdCode = "519001" }))));

            Assert.Equal(2, accounts.Result.Count);
            Assert.Equal(new[] { "470001", "519001", "519002" }, funds.Result.Select(f => f.ProdCode).OrderBy(c => c));
            Assert.All(funds.Result, f => Assert.Equal((1d, Infrastructure.TradeDataTests.Today), (f.Nav, f.NavDate)));
            Assert.Equal("519002", relations.Result.Single().SwitchProdCode);
            Assert.Equal(("47", "470001"), (super.Result.Single().SwitchProdtaNo, super.Result.Single().SwitchProdCode));
        }

        // QueryOTCHisDealViewModel lists a subscription of the day as a deal at 1.00 a share.
        [Fact]
        public void ASubscriptionIsListedAmongTheHistoryDeals()
        {
            int today = Infrastructure.TradeDataTests.Today;
            var deals = Run((service, secu) =>
            {
                var subscribed = Infrastructure.TradeDataTests.Ok(service.Api.SecumSubcribe(new SecumSubcribeRequest(secu) { ProdtaNo = "98", ProdCode = "519002", EntrustBalance = 300 }));
                return (subscribed, Infrastructure.TradeDataTests.Ok(service.Api.QuerySecumHisDealInfo(new SecumHisDealInfoQryRequest(secu) { BeginDate = today, EndDate = today })));
            });

            var deal = Assert.Single(deals.Item2.Result, d => d.AllotNo == deals.subscribed.Response.AllotNo);
            Assert.Equal(("519002", 300), (deal.ProdCode, deal.BusinessAmount));
        }

        // The history is read a full page at a time (one row a page here): each page goes on from the last, so
        // the reading ends and lists every deal once.
        [Fact]
        public void HistoryDealsReadInFullPagesAreEachListedOnce()
        {
            int today = Infrastructure.TradeDataTests.Today;
            var (first, second, deals) = Run((service, secu) =>
            {
                string Subscribe() => Infrastructure.TradeDataTests.Ok(service.Api.SecumSubcribe(new SecumSubcribeRequest(secu) { ProdtaNo = "98", ProdCode = "519002", EntrustBalance = 100 })).Response.AllotNo;
                return (Subscribe(), Subscribe(), Infrastructure.TradeDataTests.Ok(service.Api.QuerySecumHisDealInfo(new SecumHisDealInfoQryRequest(secu) { BeginDate = today, EndDate = today, QueryRequestNum = 1 })));
            });

            Assert.Single(deals.Result, d => d.AllotNo == first);
            Assert.Single(deals.Result, d => d.AllotNo == second);
        }

        // The direct orders of an operator (OTCFundDirectViewModel's order panel enters them): QueryOTCDirectViewModel
        // lists them; one is withdrawn, one refused and one passed, which the list offers to execute (CanExcute) and
        // which, executed, buys its shares; the history (QueryOTCHisDirectViewModel) lists them.
        [Fact]
        public void DirectOrdersAreListedWithdrawnAuditedAndExecuted()
        {
            int today = Infrastructure.TradeDataTests.Today;
            var (executable, listed, history, shares) = Run((service, secu) =>
            {
                var no = Infrastructure.TradeDataTests.Ok(service.Api.AddOTCOperator(new OTCOperatorAddRequest(secu) { OperatorName = "直销员", OpPassword = "654321", OperatorKind = '1' })).Response.OperatorNo;
                int Enter(double balance) => Infrastructure.TradeDataTests.Answer(service.Api.OTCDirectEntrust(new OTCDirectEntrustRequest(secu)
                {
                    OperatorNo = no, OpPassword = "654321", ProdtaNo = "47", ProdCode = "470001", DirectbusiType = "", EntrustBalance = balance
                })).Response.DirectNo;
                int withdrawn = Enter(100), audited = Enter(200), executed = Enter(400);
                Infrastructure.TradeDataTests.Ok(service.Api.OTCDirectWithdraw(new OTCDirectWithdrawRequest(secu) { OperatorNo = no, OpPassword = "654321", InitDate = today, DirectNo = withdrawn }));
                Infrastructure.TradeDataTests.Ok(service.Api.OTCDirectAudit(new OTCDirectAuditRequest(secu) { OperatorNo = no, OpPassword = "654321", InitDate = today, DirectNo = audited, OpFlag = '1' }));
                Infrastructure.TradeDataTests.Ok(service.Api.OTCDirectAudit(new OTCDirectAuditRequest(secu) { OperatorNo = no, OpPassword = "654321", InitDate = today, DirectNo = executed, OpFlag = '0' }));
                var offered = Infrastructure.TradeDataTests.Ok(service.Api.OTCDirectQry(new OTCDirectQryRequest(secu) { OperatorNo = no, OpPassword = "654321" })).Result.Where(d => d.OperatorNo == no && d.CanExcute);
                Infrastructure.TradeDataTests.Ok(service.Api.OTCDirectExcute(new OTCDirectExcuteRequest(secu) { OperatorNo = no, OpPassword = "654321", InitDate = today, DirectNo = executed, OrderNo = executed }));
                var list = Infrastructure.TradeDataTests.Ok(service.Api.OTCDirectQry(new OTCDirectQryRequest(secu) { OperatorNo = no, OpPassword = "654321" })).Result.Where(d => d.OperatorNo == no);
                var his = Infrastructure.TradeDataTests.Ok(service.Api.OTCHisDirectQry(new OTCHisDirectQryRequest(secu) { OperatorNo = no, OpPassword = "654321", BeginDate = today, EndDate = today })).Result.Where(d => d.OperatorNo == no);
                Infrastructure.TradeDataTests.Ok(service.RefreshShareInfos());
                return (offered.Select(d => d.DirectNo == executed).ToList(), list.Select(d => (d.EntrustBalance, d.DirectStatus)).ToList(), his.Count(), service.ShareInfos.Single(s => s.ProdCode == "470001").CurrentAmount);
            });

            Assert.Equal(new[] { true }, executable);
            Assert.Equal(new[] { (100d, '1'), (200d, '2'), (400d, '4') }, listed.OrderBy(d => d.Item1));
            Assert.Equal(3, history);
            Assert.True(shares >= 400);
        }

        // The OTC screens' order tab, which OTCFundViewModel asks the container for as OTCEntrustQueryPlugin and
        // OTCFundDirectViewModel as QueryOTCDirectEntrustViewModel (QueryOTCEntrustViewModel, the day's orders),
        // lists a subscription of the day with its balance and kind.
        [Fact]
        public void TheOrderTabListsTheDaysSubscription()
        {
            Assert.All(new[] { "OTCEntrustQueryPlugin", "QueryOTCDirectEntrustViewModel" },
                name => Assert.Equal(new[] { "Bribebex.PTrade.OTCFund.ViewModels.QueryOTCEntrustViewModel" }, Menu.Exports.ByContract[name]));
            string today = Infrastructure.TradeDataTests.Today.ToString();
            var (subscribed, orders) = Run((service, secu) =>
            {
                var sent = Infrastructure.TradeDataTests.Ok(service.Api.SecumSubcribe(new SecumSubcribeRequest(secu) { ProdtaNo = "47", ProdCode = "470001", EntrustBalance = 250 }));
                return (sent, Infrastructure.TradeDataTests.Ok(service.Api.QuerySecumEntrust(new SecumEntrustQryRequest(secu) { BeginDate = today, EndDate = today })));
            });

            var order = Assert.Single(orders.Result, o => o.AllotNo == subscribed.Response.AllotNo);
            Assert.Equal(("470001", 250d, 44022), (order.ProdCode, order.EntrustBalance, order.BusinessFlag));
        }

        // The order panel (OTCEntrustPanelViewModel, a WPF plug-in: its calls of each mode as it makes them) buys a fund by
        // money in the purchase mode it opens in, converts shares into the company's other fund and, by a super conversion,
        // into a fund of the other company; the screen's order tab lists each order under its business flag.
        [Fact]
        public void ThePanelsPurchaseAndConversionsAreListedInTheOrderTab()
        {
            string today = Infrastructure.TradeDataTests.Today.ToString();
            var (sent, orders) = Run((service, secu) =>
            {
                Reply<SecumEntrustResponse> Exchange(string ta, string code, string into, int amount) =>
                    Infrastructure.TradeDataTests.Answer(service.Api.SecumExchange(new SecumExchangeRequest(secu) { ProdtaNo = ta, ProdCode = code, SwitchProdCode = into, TransAmount = amount }));
                var done = new[]
                {
                    Infrastructure.TradeDataTests.Answer(service.Api.SecumApply(new SecumApplyRequest(secu) { ProdtaNo = "47", ProdCode = "470001", EntrustBalance = 300 })),
                    Infrastructure.TradeDataTests.Answer(service.Api.SecumSuperTransfer(new SecumSuperTransferRequest(secu)
                    {
                        ProdtaNo = "47", ProdCode = "470001", SwitchProdtaNo = "98", SwitchProdCode = "519001", EntrustAmount = 120
                    })),
                    Exchange("98", "519001", "519002", 100)
                };
                return (done, Infrastructure.TradeDataTests.Ok(service.Api.QuerySecumEntrust(new SecumEntrustQryRequest(secu) { BeginDate = today, EndDate = today })));
            });

            Assert.All(sent, r => Assert.False(r.HasError, r.ErrorInfo));
            Assert.Equal(new[] { (44122, "470001", "", 300d, 0), (44324, "470001", "519001", 0d, 120), (44124, "519001", "519002", 0d, 100) },
                sent.Select(r => orders.Result.Single(o => o.AllotNo == r.Response.AllotNo)).Select(o => (o.BusinessFlag, o.ProdCode, o.SwitchProdCode, o.EntrustBalance, o.EntrustAmount)));
        }

        // The order panel's fund and conversion codes (OTCCode) built from a reply that leaves the fund company out
        // are kept and compared as any other: two alike are one in a set.
        [Fact]
        public void ACodeWithoutItsCompanyEqualsOneAlike()
        {
            OTCCode Code() => new OTCCode { ProdCode = "519001" };
            Assert.Single(new System.Collections.Generic.HashSet<OTCCode> { Code(), Code() });
        }

        // OTCFundDirectViewModel's custody-transfer tabs (QueryOTCDirectTranViewModel of the day,
        // QueryOTCHisTransferViewModel of the dates asked, WPF plug-ins) list the direct orders that name the other
        // fund company they move shares to (the order panel's transfer in and out): both queries name it on the
        // transfer only.
        [Fact]
        public void TheCustodyTransferTabsListTheDirectTransfersOnly()
        {
            int today = Infrastructure.TradeDataTests.Today;
            var (listed, history) = Run((service, secu) =>
            {
                var no = Infrastructure.TradeDataTests.Ok(service.Api.AddOTCOperator(new OTCOperatorAddRequest(secu) { OperatorName = "转托管员", OpPassword = "135790", OperatorKind = '1' })).Response.OperatorNo;
                foreach (var switchTa in new[] { "98", null })
                {
                    Infrastructure.TradeDataTests.Ok(service.Api.OTCDirectEntrust(new OTCDirectEntrustRequest(secu)
                    {
                        OperatorNo = no, OpPassword = "135790", ProdtaNo = "47", ProdCode = "470001", DirectbusiType = "", EntrustAmount = 100,
                        SwitchProdtaNo = switchTa, SwitchProdCode = switchTa == null ? null : "519001"
                    }));
                }
                return (Infrastructure.TradeDataTests.Ok(service.Api.OTCDirectQry(new OTCDirectQryRequest(secu) { OperatorNo = no, OpPassword = "135790" })).Result.Where(d => d.OperatorNo == no).ToList(),
                    Infrastructure.TradeDataTests.Ok(service.Api.OTCHisDirectQry(new OTCHisDirectQryRequest(secu) { OperatorNo = no, OpPassword = "135790", BeginDate = today, EndDate = today })).Result.Where(d => d.OperatorNo == no).ToList());
            });

            Assert.Equal(new[] { ("", ""), ("98", "519001") }, listed.Select(d => (d.SwitchProdtaNo, d.SwitchProdCode)).OrderBy(d => d.SwitchProdtaNo));
            Assert.Equal(new[] { "", "98" }, history.Select(d => d.SwitchProdtaNo).OrderBy(t => t));
        }

        // The dividend-way dialog of QueryOTCShareViewModel names the fund's company from the dictionary and
        // sets the way of a fund held, which the share query then shows.
        [Fact]
        public void TheDividendWayDialogNamesTheCompanyAndSetsTheWay()
        {
            var (company, share) = Run((service, secu) =>
            {
                Infrastructure.TradeDataTests.Ok(service.Api.SecumSubcribe(new SecumSubcribeRequest(secu) { ProdtaNo = "98", ProdCode = "519001", EntrustBalance = 100 }));
                var dict = Infrastructure.TradeDataTests.Ok(secu.Api.QueryDict(new DictQryRequest(secu) { DictEntry = "prodta-no", Subentry = "98" }));
                Infrastructure.TradeDataTests.Ok(service.Api.AddSecumBonustpe(new SecumBonustpeAddRequest(secu) { ProdtaNo = "98", ProdCode = "519001", DividendWay = '0' }));
                Infrastructure.TradeDataTests.Ok(service.RefreshShareInfos());
                return (dict.Result.Single().DictPrompt, service.ShareInfos.Single(s => s.ProdCode == "519001"));
            });

            Assert.Equal("示例基金公司", company);
            Assert.Equal('0', share.DividendWay);
        }

        // 操作员管理's 口令重置 (OperatorSetViewModel, a WPF plug-in: its call as it makes it, on OTCFundService.Instance) gives an
        // operator a new password, which the operator's next login takes.
        [Fact]
        public void ThePasswordResetIsThePasswordTheOperatorsNextLoginTakes()
        {
            var (reset, login) = Run((service, secu) =>
            {
                var no = Infrastructure.TradeDataTests.Ok(service.Api.AddOTCOperator(new OTCOperatorAddRequest(secu) { OperatorName = "重置员", OpPassword = "246810", OperatorKind = '0' })).Response.OperatorNo;
                var r = Infrastructure.TradeDataTests.Answer(OTCFundService.Instance.Api.ResetOTCOperatorPwd(new OTCOperatorPwdResetRequest(secu) { OperatorNo = no, OpPassword = "Ef135790" }));
                return (r, Infrastructure.TradeDataTests.Answer(new OTCApi().OTCOperatorLogin(new OTCOperatorLoginRequest(null) { OperatorNo = no, OpPassword = "Ef135790" })));
            });

            Assert.False(reset.HasError, reset.ErrorInfo);
            Assert.False(login.HasError, login.ErrorInfo);
        }
    }
}
