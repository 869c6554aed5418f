/*
 * Lists the current user's trade deals for the entrust props held in QueryProp. Opening the view
 * loads the list once. It then refreshes on each timing update for the same fund account and on
 * every data initialisation message, swapping in a fresh collection each time.
 */
using Bribebex.PBOXFAST.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// A股普通(委托方式-A股主场)
    /// </summary>
    [Export("AHStockQueryDealViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AHStockQueryDealViewModel : QueryPlugin, IQueryDealPlugin
    {
        public ObservableCollection<SecuprtDealQryResponse> DealInfos
        {
            // Refresh replaces this collection as a whole on every run rather than editing it in
            // place.
            get { return GetValue(() => DealInfos); } set { SetValue(() => DealInfos, value); }
        }

        public AHStockQueryDealViewModel()
        {

            // Starts empty so the view has a collection before the first query finishes.
            DealInfos = new ObservableCollection<SecuprtDealQryResponse>();
        }

        /// <summary>
        /// The first load is awaited before either subscription is made; the init-data subscription
        /// has no fund-account filter, so any InitDataMessage triggers a reload.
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

            //订阅数据初始化消息
            SubscribeMessage<InitDataMessage>(async v =>
            {
                await OnRefresh();
            });
        }

        protected async override Task Refresh()
        {
            var dealData = new List<SecuprtDealQryResponse>();
            var request = new SecuprtDealQryRequest(SecuUser) { EnEntrustProp = QueryProp };
            var resp = await CompanyService.Instance.GetCompany(SecuUser).QuerySecuprtDeal(Filter, request);
            // Errors and empty results both leave dealData as the empty list, clearing any rows
            // shown earlier.
            if (!resp.HasError && resp.Result.Count > 0)
            {
                dealData = resp.Result;
            }
            DealInfos = new ObservableCollection<SecuprtDealQryResponse>(dealData);
        }
    }
}
