/*
 * Lists covered entrust orders for the current option user. On open it subscribes to
 * entrust-update and init-data messages, each of which triggers a refresh, then loads once. Each
 * refresh queries the user's API and replaces the whole collection, keeping only entries that pass
 * Filter; if the query fails, it shows an empty list and an error box.
 */
using System;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using System.Collections.ObjectModel;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Option.ViewModels
{
    [NeedUser(UserType = UserType.Option)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryUstOptionCoveredEntrustViewModel", typeof(IPlugin))]
    public class QueryUstOptionCoveredEntrustViewModel : QueryPlugin
    {
        public ObservableCollection<OptionQryEntrustResponse> CoveredEntrustInfos
        {
            get { return GetValue(() => CoveredEntrustInfos); }
            set { SetValue(() => CoveredEntrustInfos, value); }
        }

        public OptionQryEntrustResponse CoveredEntrustInfo
        {
            get { return GetValue(() => CoveredEntrustInfo); }
            set { SetValue(() => CoveredEntrustInfo, value); }
        }

        public override async void OnOpened()
        {
            // Handlers run on a background thread, so refreshes may overlap the initial load.
            EventAggregator.GetEvent<PubSubEvent<OptionEntrustUpdateMessage>>()
                .Subscribe(async c =>
                {
                    await OnRefresh();
                }, null, ThreadOption.BackgroundThread);

            EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>()
                .Subscribe(async c =>
                {
                    await OnRefresh();
                }, null, ThreadOption.BackgroundThread);

            await OnRefresh();
        }

        protected async override Task Refresh()
        {
            // Without an option user, the existing list stays untouched.
            if (OptionUser != null)
            {
                var result = await GetOrders();
                if (result.HasError)
                {
                    // An empty collection replaces old rows so stale orders are not shown beside
                    // the error.
                    CoveredEntrustInfos = new ObservableCollection<OptionQryEntrustResponse>();
                    MessageBox.Error(result.ErrorInfo, EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4462));
                }
                else
                    CoveredEntrustInfos = new ObservableCollection<OptionQryEntrustResponse>(result.Result.FindAll(Filter));
            }
        }

        private async Task<Reply<OptionQryEntrustResponse>> GetOrders()
        {
            // The request is built from the current user on every call.
            var request = new OptionQryEntrustRequest(OptionUser);
            return await OptionUser.Api.QueryUstCoveredEntrust(request);
        }
    }
}
