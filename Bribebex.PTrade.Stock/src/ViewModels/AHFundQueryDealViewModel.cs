/*
 * Lists the current user's trade deals, limited to fund split, merge and transfer entrusts.
 * Opening the view loads the list once. After that, each timing update for the same fund account
 * reruns the query and swaps in a fresh collection.
 */
using Bribebex.PBOXFAST.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.TradeApi;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 基金查询
    /// </summary>
    [Export("AHFundQueryDealViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AHFundQueryDealViewModel : QueryPlugin
    {
        /// <summary>
        /// Refresh replaces this collection as a whole on every run rather than editing it in
        /// place.
        /// </summary>
        public ObservableCollection<SecuprtDealQryResponse> DealInfos
        {
            get { return GetValue(() => DealInfos); } set { SetValue(() => DealInfos, value); }
        }

        public AHFundQueryDealViewModel()
        {
            // Starts empty so the view has a collection before the first query finishes.
            DealInfos = new ObservableCollection<SecuprtDealQryResponse>();
        }

        /// <summary>
        /// The first load is awaited before subscribing, so timer-driven refreshes begin only after
        /// it; updates for other fund accounts are filtered out, and the rest are handled on a
        /// background thread.
        /// </summary>
        public async override void OnOpened()
        {
            await OnRefresh();
            SubscribeMessage<TimingUpdateMessage>(async v =>
            {
                await OnRefresh();
            }, filter =>
            {
                return filter.FundAccount == SecuUser.FundAccount;
            }, ThreadOption.BackgroundThread);
        }

        protected async override Task Refresh()
        {
            var dealData = new List<SecuprtDealQryResponse>();
            // Fixed to the fund split, merge and transfer props that the fund entrust query uses (HSCompany.GetAHFundEntrustInfos), so only fund trades are returned.
            var request = new SecuprtDealQryRequest(SecuUser) { EnEntrustProp = "LFP,LFM,LFT" };
            var resp = await CompanyService.Instance.GetCompany(SecuUser).QuerySecuprtDeal(Filter, request);
            // On an error or an empty result, dealData stays empty, so a failed query after three
            // rows were shown leaves an empty list instead of the stale rows.
            if (!resp.HasError && resp.Result.Count > 0)
            {
                dealData = resp.Result;
            }
            DealInfos = new ObservableCollection<SecuprtDealQryResponse>(dealData);
        }
    }
}
