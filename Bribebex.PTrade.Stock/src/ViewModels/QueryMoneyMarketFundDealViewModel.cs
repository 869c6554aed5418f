/*
 * Loads money market fund deal records for the current securities user into a collection the view
 * can bind to, and reloads them when asked. OnOpened runs one refresh, then subscribes to timing
 * updates for the same fund account and to init-data messages, each of which triggers another
 * refresh. Refresh queries the user's company service and replaces the whole collection with the
 * result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// NonShared creation gives each import its own instance, so every opened view keeps a separate
    /// deal list.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryMoneyMarketFundDealViewModel", typeof(IPlugin))]
    public class QueryMoneyMarketFundDealViewModel : QueryPlugin
    {
        #region DealInfos

        /// <summary>
        /// 获取或设置集合
        /// </summary>
        public ObservableCollection<SecuprtDealQryResponse> DealInfos
        {
            get { return GetValue(() => DealInfos); }
            set { SetValue(() => DealInfos, value); }
        }

        #endregion

        public QueryMoneyMarketFundDealViewModel()
        {
            DealInfos = new ObservableCollection<SecuprtDealQryResponse>();
        }

        public override async void OnOpened()
        {
            // The first load finishes before the subscriptions are registered.
            await(this.OnRefresh());
            this.SubscribeMessage<TimingUpdateMessage>(async d =>
            {
                await this.OnRefresh();
            }, d =>
            {
                // This filter ignores timing updates for other fund accounts.
                return d.FundAccount == this.SecuUser.FundAccount;
            });
            this.SubscribeMessage<InitDataMessage>(async d =>
            {
                await OnRefresh();
            });
        }
        protected override async Task Refresh()
        {
            List<SecuprtDealQryResponse> deals = new List<SecuprtDealQryResponse>();
            var request = new SecuprtDealQryRequest(this.SecuUser)
            {
                EnEntrustProp = string.Format("'{0}','{1}'",EntrustPropType.GN,EntrustPropType.GA)
            };
            var reply = await CompanyService.Instance.GetCompany(SecuUser).QuerySecuprtDeal(Filter, request);
            // On error or an empty result, deals stays empty, so the list is cleared instead of
            // keeping old rows.
            if (!reply.HasError && reply.Result.Count > 0)
            {
                deals = reply.Result;
            }
            DealInfos = new ObservableCollection<SecuprtDealQryResponse>(deals);
        }
    }
}
