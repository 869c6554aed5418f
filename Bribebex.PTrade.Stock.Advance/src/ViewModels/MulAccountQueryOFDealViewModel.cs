/*
 * Shows open-fund deals for one selected account, or for every account in the list when the group
 * entry is chosen. Refresh runs when the selected account changes and when a timing message
 * arrives for one of the listed accounts. For each account it updates the trade data and then runs
 * that account's company-specific deal query. The results are collected in a buffer, sorted by
 * BusinessId in descending order, and published as a new DealInfos collection.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 多账户查询开放式基金成交
    /// </summary>
    public class MulAccountQueryOFDealViewModel : QueryPlugin
    {
        /// <summary>
        /// Holds the rows for one refresh. It is cleared at the start of each run and then filled
        /// with the rows of each queried account.
        /// </summary>
        private List<DealQryResponse> allData;

        private bool isRefreshed = false;
        private SubscriptionToken timingToken;

        public ObservableCollection<DealQryResponse> DealInfos { get => GetValue(() => DealInfos); set => SetValue(() => DealInfos, value); }
        public bool IsShowGroup { get => GetValue(() => IsShowGroup); set => SetValue(() => IsShowGroup, value); }
        /// <summary>
        /// 账户信息
        /// </summary>
        public List<MulAccountInfo> AccountInfos { get => GetValue(() => AccountInfos); set => SetValue(() => AccountInfos, value); }

        /// <summary>
        /// Choosing the "全部" entry switches the view to group mode, which queries every account
        /// in AccountInfos; any other account queries only itself.
        /// </summary>
        public MulAccountInfo CurrAccount { get => GetValue(() => CurrAccount); set => SetValue(() => CurrAccount, value, async () => { if (value.Account == "全部") { IsShowGroup = true; } else { IsShowGroup = false; } await OnRefresh(); }); }



        public MulAccountQueryOFDealViewModel()
        {
            allData = new List<DealQryResponse>();
            DealInfos = new ObservableCollection<DealQryResponse>();
        }


        /// <summary>
        /// Each open adds one timing subscription and overwrites timingToken. OnClosed removes the
        /// subscription by that token.
        /// </summary>
        public override void OnOpened()
        {
            SubscribeEvent();
        }

        public override void OnClosed()
        {
            base.OnClosed();
            // Removed on close and added again by the next open, so a closed view stops
            // refreshing.
            EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>().Unsubscribe(timingToken);
        }
        protected override async Task Refresh()
        {
            // isRefreshed drops a call that arrives while another refresh is still running; the
            // flag is cleared when a run ends, even by an exception, so later refreshes still run.
            if (!isRefreshed && (IsShowGroup ? AccountInfos != null : CurrAccount != null))
            {

                // The account is taken before any await, so a selection change during the query
                // does not change which account this run uses.
                var curAccount = CurrAccount;
                isRefreshed = true;
                try
                {
                allData.Clear();
                if (!IsShowGroup)
                {
                    // The account's trade data is updated before the deal query runs, and that
                    // query reads the company filter.
                    await curAccount.SecuUser.TradeData.QueryDealInfo();

                    Predicate<object> filter = CompanyService.Instance.GetCompany(curAccount.SecuUser).GetMulAccountOpenFundDealQueryFilter();
                    var qryBiz = new SecuprtDealQryRequest(curAccount.SecuUser)
                    {
                        EnEntrustProp = "2"
                    };
                    allData = await CompanyService.Instance.GetCompany(curAccount.SecuUser).QuerySecuSecuprtCombDeal(filter, qryBiz);
                }
                else
                {
                    // Accounts are queried one after another in list order. If one fails, the
                    // exception ends the run before DealInfos is replaced, so the old rows stay on
                    // screen.
                    foreach (var item in AccountInfos)
                    {
                        await item.SecuUser.TradeData.QueryDealInfo();
                        Predicate<object> filter = CompanyService.Instance.GetCompany(item.SecuUser).GetMulAccountOpenFundDealQueryFilter();
                        var qryBiz = new SecuprtDealQryRequest(item.SecuUser)
                        {
                            EnEntrustProp = "2"
                        };

                        var data = await CompanyService.Instance.GetCompany(item.SecuUser).QuerySecuSecuprtCombDeal(filter, qryBiz);
                        if (data.Count > 0)
                        {
                            allData.AddRange(data);
                        }
                    }
                }
                // A new collection is assigned instead of changing the old one, so bindings get a
                // single property change for the whole result.
                DealInfos = new ObservableCollection<DealQryResponse>(allData.OrderByDescending(d => d.BusinessId, new IntComparer()));
                }
                finally
                {
                    isRefreshed = false;
                }

            }
        }
        private void SubscribeEvent()
        {
            // Refresh runs on a background thread only when the message's FundAccount is one of
            // the listed accounts, even in single-account mode.
            timingToken = EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>().Subscribe(async (msg) => { await Refresh(); }, (msg) => this.AccountInfos.Select(a => a.Account).Contains(msg.FundAccount), ThreadOption.BackgroundThread);
        }

    }

}
