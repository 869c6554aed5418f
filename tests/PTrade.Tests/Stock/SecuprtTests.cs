using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.Stock
{
    // 074's Secuprt order panels (SecuptTradePanelViewModel, SHLOF, REITs, AH stock), the fund split and
    // merge panel and their query screens are WPF plug-ins; these make their calls for the user the login
    // gives, through its trade API (UFTApi, or PTradeApi with PTrade on) and the T2 stand-in, each order
    // type as the panel takes it from the shipped settings.
    public class SecuprtTests
    {
        /// <summary>Waits inside <see cref="TradeDataTests.Run"/> for the answer of a call already made.</summary>
        private static T Run<T>(System.Threading.Tasks.Task<T> call) => TradeDataTests.Run(() => TradeDataTests.Answer(call));

        /// <summary>The first order type the Secuprt panel offers for a Shanghai code (InitialEntrustProps).</summary>
        private static string SecuprtProp() => PTradeCore.CoreGlobal.Global.SystemConfig["StockEntrustProp"]["EntrustProp"].Items
            .First(i => "21003,21013,21023,21033,21043".Contains(i.Key)).Key;

        private static SecuprtEntrustRequest Order(SecuUser secu, string code, double price) => new SecuprtEntrustRequest(secu)
        {
            ExchangeType = "1", StockCode = code, EntrustPrice = price, EntrustAmount = 100, EntrustBS = EntrustBs.Buy, EntrustProp = SecuprtProp()
        };

        /// <summary>A Secuprt order of 600000 (last price 10.50): under it, it stays reported; at it, it fills.</summary>
        private static string Sent(SecuUser secu, double price) => Run(secu.Api.SecuprtEntrust(Order(secu, "600000", price))).Response.EntrustNo;

        private static SecuprtEntrustQryResponse Listed(SecuUser secu, string no) =>
            Run(CompanyService.Instance.GetCompany(secu).QuerySecuprtEntrust(null, new SecuprtEntrustQryRequest(secu) { EnEntrustProp = "PTrade" })).Result.Single(e => e.EntrustNo == no);

        // The panel's buyable balance (GetSHLOFEnableBalance).
        [Fact]
        public void TheSecuprtPanelReadsTheAccountsEnableBalance()
        {
            var secu = Login.LoginTests.LogIn();
            Assert.True(Run(CompanyService.Instance.GetCompany(secu).GetSHLOFEnableBalance(new EnableBuyQryRequest(secu))) > 0);
        }

        // The order list shows an open order as cancellable, and its cancel withdraws it.
        [Fact]
        public void AnOpenSecuprtOrderIsCancelledFromTheList()
        {
            var secu = Login.LoginTests.LogIn();
            var open = Sent(secu, 10.0);
            Assert.True(Listed(secu, open).CanCancel);

            var cancel = Run(CompanyService.Instance.GetCompany(secu).SecuprtWithdraw(open, Listed(secu, open).EntrustProp, "1"));

            Assert.False(cancel.HasError, cancel.ErrorInfo);
            Assert.Equal('6', Listed(secu, open).EntrustStatus);
        }

        // The deal list shows a filled order's fill.
        [Fact]
        public void AFilledSecuprtOrderIsListedWithItsDeal()
        {
            var secu = Login.LoginTests.LogIn();
            var filled = Sent(secu, 10.5);
            Assert.Contains(Run(CompanyService.Instance.GetCompany(secu).QuerySecuprtDeal(null, new SecuprtDealQryRequest(secu))).Result, d => d.EntrustNo == filled && d.BusinessAmount == 100);
        }

        // The fund history screen's two lists of the day (QueryFundHisEntrustViewModel.Query): the orders, and the
        // Secuprt ones.
        [Fact]
        public void TheFundHistoryScreenListsTheDaysSecuprtOrder()
        {
            var secu = Login.LoginTests.LogIn();
            var open = Sent(secu, 10.0);
            var orders = Run(secu.Api.QueryHisEntrust(new HisEntrustQryRequest(secu) { StartDate = TradeDataTests.Today, EndDate = TradeDataTests.Today, EnEntrustProp = "0" }));
            var secuprts = Run(CompanyService.Instance.GetCompany(secu).GetLOFFundHisEntrustInfos(new SecuprtHisEntrustQryRequest(secu) { StartDate = TradeDataTests.Today, EndDate = TradeDataTests.Today, EnEntrustProp = "0" }));
            Assert.Contains(orders.Result, e => e.EntrustNo == open);
            Assert.Contains(secuprts.Result, e => e.EntrustNo == open);
        }

        [Fact]
        public void AFundSplitOfAHeldFundIsListedAndCancelled()
        {
            var secu = Login.LoginTests.LogIn();
            var company = CompanyService.Instance.GetCompany(secu);
            // The stand-in's account 10001 holds the LOF 501001.
            var amounts = Run(secu.Api.QueryFundMergeSplitAmount(new FundMergeSplitAmountQryRequest(secu) { ExchangeType = "1", StockCode = "501001" }));
            AHFundSplitRequest Split(int amount) => new AHFundSplitRequest(secu) { ExchangeType = "1", StockCode = "501001", EntrustAmount = amount };

            Assert.True(amounts.Response.SplitAmount >= 1000, amounts.ErrorInfo);
            var split = Run(secu.Api.AHFundSplit(Split(1000))).Response.EntrustNo;
            FundSplitMergeEntrustInfo Listed() => TradeDataTests.Run(() => TradeDataTests.Answer(company.GetAHFundEntrustInfos(null))).Single(e => e.EntrustNo == split);
            Assert.Equal(('2', 1000), (Listed().EntrustStatus, Listed().EntrustAmount));
            var cancel = Run(secu.Api.AHFundWithdraw(new AHFundWithdrawRequest(secu) { EntrustNo = split, EntrustProp = Listed().EntrustProp, ExchangeType = "1" }));

            Assert.False(cancel.HasError, cancel.ErrorInfo);
            Assert.Equal('6', Listed().EntrustStatus);
        }

        // A creation that the ETF panel sends (ETFEntrustPanelViewModel, SecuApiService.ETFApply) is dealt at once from
        // the basket: the account holds its ETF shares, and the ETF and money-market order lists' cancel
        // (QueryETFEntrustViewModel.EntrustWithdrawETF) of it is refused. The panel's redemption gives the basket back.
        [Fact]
        public void AnETFCreationIsDealtAtOnceAndTheETFListNoLongerCancelsIt()
        {
            var secu = Login.LoginTests.LogIn();
            var company = CompanyService.Instance.GetCompany(secu);
            var prop = company.GetETFRedemptionEntrustProp(EntrustMode.Purchase);
            long Held() => Run(secu.Api.QueryPosition(new PositionQryRequest(secu) { ExchangeType = "1", StockCode = "510050" })).Result.Sum(p => (long)p.CurrentAmount);
            long before = Held();
            var created = TradeDataTests.Run(() => TradeDataTests.Answer(secu.SecuApiService.ETFApply(new ETFApplyRequest(secu)
            {
                ExchangeType = "1", StockCode = "510050", EntrustAmount = 60000, EntrustPrice = 2.8, EntrustBs = EntrustBs.Buy, EntrustProp = prop
            })));
            Assert.False(created.HasError, created.ErrorInfo);
            Reply Cancel() => TradeDataTests.Run(() => TradeDataTests.Answer(company.MoneyMarketFundWithdraw(created.Response.EntrustNo, "510050", "1", prop)));

            Assert.Equal(before + 60000, Held());
            Assert.True(Cancel().HasError);
            var redeemed = TradeDataTests.Run(() => TradeDataTests.Answer(secu.SecuApiService.ETFRedeem(new ETFRedeemRequest(secu)
            {
                ExchangeType = "1", StockCode = "510050", EntrustAmount = 60000, EntrustPrice = 2.8, EntrustBs = EntrustBs.Sell, EntrustProp = company.GetETFRedemptionEntrustProp(EntrustMode.Redeem)
            })));
            Assert.False(redeemed.HasError, redeemed.ErrorInfo);
            Assert.Equal(before, Held());
        }

        // With PTrade on: the Secuprt panel's buyable amount (EnableBuyQuery, PTradeApi.QueryEnableBuy), its
        // order, the order list and its cancel.
        [Fact]
        public void WithPTradeOnASecuprtOrderIsBoughtWithinTheBuyableAmountListedAndCancelled()
        {
            var secu = Login.LoginTests.LogInOnPTrade();
            var company = CompanyService.Instance.GetCompany(secu);
            var data = TradeDataTests.Run(() => new SecuTradeData(secu));
            TradeDataTests.Run(() => TradeDataTests.Query(() => data.QueryCapitalInfo()));
            var buyable = Run(company.GetEnableBuyQuery(new EnableBuyQryRequest(secu) { ExchangeType = "1", StockCode = "600000", EntrustPrice = 10.0, EntrustProp = SecuprtProp(), EntrustBs = '1' }));

            Assert.False(buyable.HasError, buyable.ErrorInfo);
            // What the panel shows: the lots of 100 the funds buy at the order's price (10.00), not at the last price (10.50).
            Assert.Equal((int)(data.CapitalInfo.EnableBalance / 10.0 / 100) * 100, buyable.Response.EnableBuyAmount);
            var open = Run(secu.Api.SecuprtEntrust(Order(secu, "600000", 10.0))).Response.EntrustNo;
            var listed = Run(company.QuerySecuprtEntrust(null, new SecuprtEntrustQryRequest(secu))).Result.Single(e => e.EntrustNo.Split('&')[0] == open.Split('&')[0]);
            Assert.Equal(('2', "600000"), (listed.EntrustStatus, listed.StockCode));
            var cancel = Run(company.SecuprtWithdraw(listed.EntrustNo, listed.EntrustProp, listed.ExchangeType));

            Assert.False(cancel.HasError, cancel.ErrorInfo);
            Assert.Equal('6', Run(company.QuerySecuprtEntrust(null, new SecuprtEntrustQryRequest(secu))).Result.Single(e => e.EntrustNo == listed.EntrustNo).EntrustStatus);
        }

        // 074's income-trade panel (IncomeEntrustPanelViewModel) as it opens takes its first order type and
        // settle way from the shipped settings; its buyable amount and order then go to the counter.
        [Fact]
        public void TheIncomePanelsFirstOrderTypeAndSettleWayOrderWithinTheBuyableAmount()
        {
            var secu = Login.LoginTests.LogIn();
            var trade = PTradeCore.CoreGlobal.Global.SystemConfig["Trade"];
            var prop = trade["EntrustPropIncome"].Items.First(i => i.Key == "4C" || i.Key == "3F" || i.Key == "0B").Key;
            var settleWay = trade["SettleWay"].Items[0].Key;
            var buyable = Run(secu.Api.IncomeEnableBuyAsync(new IncomeEnableBuyRequest(secu) { ExchangeType = "1", StockCode = "600000", EntrustPrice = 10.0, EntrustProp = prop }));

            Assert.False(buyable.HasError, buyable.ErrorInfo);
            Assert.True(buyable.Response.EnableBuyAmount >= 100, buyable.Response.EnableBuyAmount.ToString());
            var order = Run(secu.Api.IncomeEntrust(new IncomeEntrustRequest(secu)
            {
                ExchangeType = "1", StockCode = "600000", EntrustPrice = 10.0, EntrustAmount = 100, EntrustProp = prop, EntrustBs = EntrustBs.Buy, SettleWay = settleWay
            }));
            Assert.False(order.HasError, order.ErrorInfo);
            Assert.False(string.IsNullOrEmpty(order.Response.EntrustNo));
        }
    }
}
