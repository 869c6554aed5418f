/*
 * Queries limit-shareholder quote records for the current SecuUser and presents them through
 * LimitShareHolderQuoteInfos. Opening the plugin and receiving an InitDataMessage both await the
 * inherited OnRefresh. The Refresh override sends QueryLimitShareHolderQuote, stores a copy of the
 * result and replaces the bound collection with one built from it. It follows the same steps as
 * the limit-info view model, with different request, response and property types.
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
	/// NonShared makes MEF create a new instance for every import, so separate views never share
	/// results.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryLimitShareHolderQuoteViewModel", typeof(IPlugin))]
	public class QueryLimitShareHolderQuoteViewModel : QueryPlugin
	{
        private List<LimitShareHolderQuoteQryResponse> limitShareHolderQuoteQryResponses;

        public ObservableCollection<LimitShareHolderQuoteQryResponse> LimitShareHolderQuoteInfos { get => GetValue(() => LimitShareHolderQuoteInfos); set => SetValue(() => LimitShareHolderQuoteInfos, value); }

        public QueryLimitShareHolderQuoteViewModel() : base()
		{
            limitShareHolderQuoteQryResponses = new List<LimitShareHolderQuoteQryResponse>();
            LimitShareHolderQuoteInfos = new ObservableCollection<LimitShareHolderQuoteQryResponse>();
		}

        public async override void OnOpened()
        {
            await OnRefresh();
        }

        protected async override Task Refresh()
        {
            LimitShareHolderQuoteQryRequest request = new LimitShareHolderQuoteQryRequest(SecuUser);

            Reply<LimitShareHolderQuoteQryResponse> result = await SecuUser.Api.QueryLimitShareHolderQuote(request);
            if (!result.HasError)
            {
                limitShareHolderQuoteQryResponses = new List<LimitShareHolderQuoteQryResponse>(result.Result);
            }
            else
            {
                // An error reply leaves an empty list, clearing whatever an earlier query showed.
                limitShareHolderQuoteQryResponses = new List<LimitShareHolderQuoteQryResponse>();
            }

            // Each refresh assigns a new ObservableCollection instead of clearing the old one, so
            // the property setter runs and the view receives a new reference.
            this.LimitShareHolderQuoteInfos = new ObservableCollection<LimitShareHolderQuoteQryResponse>(limitShareHolderQuoteQryResponses);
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
