/*
 * Lists deal records for the current securities user. On opening it refreshes once, then
 * subscribes to timing updates and init-data messages, each of which reruns the refresh on the UI
 * thread. Each refresh reloads trade deal data, queries combined deals with the current Filter,
 * and replaces DealInfos with the results ordered by BusinessId descending.
 */
using System.Linq;
using System.Windows;
using Bribebex.TradeApi;
using Bribebex.Core;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// ETF交易查询
    /// </summary>
    [Export("QueryETFDealViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryETFDealViewModel : QueryPlugin
    {
        /// <summary>
        /// 成交
        /// </summary>
        public ObservableCollection<DealQryResponse> DealInfos
        {
            get { return GetValue(() => DealInfos); }
            set { SetValue(() => DealInfos, value); }
        }

        public QueryETFDealViewModel()
        {
            DealInfos = new ObservableCollection<DealQryResponse>();
        }

        public override async void OnOpened()
        {
            await OnRefresh();
            // Subscriptions start only after the first refresh finishes, so messages arriving
            // earlier trigger no reload.
            RegisterMessage();
        }

        protected override async Task Refresh()
        {
            await SecuUser.TradeData.QueryDealInfo();

            // The entrust property filter comes from the description of the DealEntrustPropUnDeal
            // value.
            var qry = new SecuprtDealQryRequest(SecuUser)
            {
                EnEntrustProp = string.Format(DealEntrustProp.DealEntrustPropUnDeal.GetDescription())
            };

            var result = await CompanyService.Instance.GetCompany(SecuUser).QuerySecuSecuprtCombDeal(Filter, qry);

            // A new collection is assigned rather than the old one refilled, so the property
            // setter fires once per refresh.
            DealInfos = new ObservableCollection<DealQryResponse>(result.OrderByDescending(d => d.BusinessId, new IntComparer()));
        }

        private void RegisterMessage()
        {
            EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>()
                .Subscribe(async message =>
                {
                    await OnRefresh();
                }, message =>
                {
                    // Only timing updates for this user's fund account trigger a refresh.
                    return message.FundAccount == SecuUser.FundAccount;
                }, ThreadOption.UIThread);

            this.SubscribeMessage<InitDataMessage>(async message =>
            {
                await OnRefresh();
            }, null, ThreadOption.UIThread);
        }
    }
}
