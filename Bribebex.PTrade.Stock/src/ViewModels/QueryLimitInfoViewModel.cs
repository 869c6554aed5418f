/*
 * Loads limit records for the current SecuUser and exposes them to the view as LimitInfos. Opening
 * the plugin and each InitDataMessage both await the inherited OnRefresh. The Refresh override
 * sends QueryLimitInfo, copies the reply into limitInfoQryResponses and then publishes a new
 * collection built from that list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.Stock.ViewModels
{
	/// <summary>
	/// NonShared makes MEF build a separate instance for every import, so each opened view keeps
	/// its own list and collection.
	/// </summary>
	[Export("QueryLimitInfoViewModel", typeof(IPlugin))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class QueryLimitInfoViewModel : QueryPlugin
	{
		private List<LimitInfoQryResponse> limitInfoQryResponses;

        public ObservableCollection<LimitInfoQryResponse> LimitInfos { get => GetValue(() => LimitInfos); set => SetValue(() => LimitInfos, value); }

        public QueryLimitInfoViewModel() : base()
		{
            limitInfoQryResponses = new List<LimitInfoQryResponse>();
            LimitInfos = new ObservableCollection<LimitInfoQryResponse>();
		}

        public async override void OnOpened()
        {
            await OnRefresh();
        }

        protected async override Task Refresh()
        {
            LimitInfoQryRequest request = new LimitInfoQryRequest(SecuUser);

            Reply<LimitInfoQryResponse> result = await SecuUser.Api.QueryLimitInfo(request);
            if (!result.HasError)
            {
                limitInfoQryResponses = new List<LimitInfoQryResponse>(result.Result);
            }
            else
            {
                // On an error reply the list is emptied, so the view shows no rows rather than the
                // rows of an earlier query.
                limitInfoQryResponses = new List<LimitInfoQryResponse>();
            }

            this.LimitInfos = new ObservableCollection<LimitInfoQryResponse>(limitInfoQryResponses);
        }
        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            this.SubscribeMessage<InitDataMessage>(HandleInitDataMessage, null, ThreadOption.UIThread);
        }
        private async void HandleInitDataMessage(InitDataMessage obj)
        {
            await OnRefresh();
        }
    }
}
