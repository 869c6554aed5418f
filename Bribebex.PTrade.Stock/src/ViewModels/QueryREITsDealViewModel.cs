/*
 * Lists REIT deal records for the user's fund account. Opening the view loads the list, and
 * afterwards timer ticks for that account and data-initialisation messages reload it. Each reload
 * runs the company's combined deal query with an IPO entrust property and the current filter, then
 * replaces the whole collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryREITsDealViewModel", typeof(IPlugin))]
    public class QueryREITsDealViewModel : QueryPlugin
    {
        public ObservableCollection<DealQryResponse> DealInfos
        {
            get { return GetValue(() => DealInfos); }
            set { SetValue(() => DealInfos, value); }
        }

        public QueryREITsDealViewModel()
        {
            // Starts empty so bindings have a collection before the first refresh finishes.
            DealInfos = new ObservableCollection<DealQryResponse>();
        }

        public override async void OnOpened()
        {
            // Registration comes after the first load, so event-driven reloads start only after
            // it.
            await OnRefresh();
            Register();
        }

        protected override async Task Refresh()
        {
            var qrReply = await SecuUser.TradeData.QueryDealInfo();
            var request = new SecuprtDealQryRequest(SecuUser)
            {
                EnEntrustProp = $@"{Dict.EnentrustProp.InitialPublicOffering}"
            };
            var comibinDealInfo =
                await
                    CompanyService.Instance.GetCompany(SecuUser)
                        .QuerySecuSecuprtCombDeal(Filter, request);
            // Orders by business id with IntComparer, largest first, and replaces the collection
            // instead of editing it.
            DealInfos =
                new ObservableCollection<DealQryResponse>(comibinDealInfo.OrderByDescending(d => d.BusinessId,
                    new IntComparer()));
        }
        private void Register()
        {
            // 更新定时器
            EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>()
                .Subscribe(async d =>
            {
                // Runs on the UI thread, only for timer messages whose fund account matches this
                // user's.
                await OnRefresh();
            }, d => d.FundAccount == SecuUser.FundAccount, ThreadOption.UIThread);

            // 消息初始化以后
            base.SubscribeMessage<InitDataMessage>(async d =>
            {
                await OnRefresh();
            });
        }
    }
}
