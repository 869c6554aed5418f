/*
 * Queries the price-spread table through the trade API, caches the full result and exposes a
 * filtered copy to the view. DisplayData picks the spread types to keep from the current quote
 * code, publishes the filtered list as an HKPriceMessage, then replaces the bound collection.
 * Refresh and HandleInit re-query and refill the cache. The quote-code listener re-filters only
 * the cached list, with no new query. The cache and subscribedCode are the shared state between
 * these paths.
 */
namespace Bribebex.PTrade.Stock.ViewModels
{
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.TradeApi;
    using Bribebex.WPF.Core;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Threading.Tasks;
    
    [Export("QueryHKPriceViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryHKPriceViewModel : QueryPlugin
    {
        /// <summary>
        /// Holds the last successful query result unfiltered, so a quote-code change can be
        /// re-filtered without another API call.
        /// </summary>
        private List<HKPriceQryResponse> hKPriceInfos = new List<HKPriceQryResponse>();
        /// <summary>
        /// Only reassigned by the listener, so without it every display uses this initial code.
        /// </summary>
        private QUABERIX.Common.Models.QuoteCode subscribedCode = new QUABERIX.Common.Models.QuoteCode();

        public ObservableCollection<HKPriceQryResponse> HKPriceInfos
        {
            get
            {
                return GetValue(() => HKPriceInfos);
            }
            set
            {
                SetValue(() => HKPriceInfos, value); 
            }
        }

        public QueryHKPriceViewModel()
        {
            this.hKPriceInfos = new List<HKPriceQryResponse>();
            // Starts a refresh without awaiting it, so the constructor returns before any data
            // arrives.
            Task.Run(this.AutoRefresh);
            // The quote-code listener exists only when the company setting allows filtering.
            if (CompanyService.Instance.GetCompany(this.SecuUser).IsEnableHKPriceQueryFilter())
            {
                this.RegisterListener();
            }
        }

        /// <summary>
        /// Messages from other groups are dropped by the filter. A repeat of the same product and
        /// market code causes no redisplay.
        /// </summary>
        private void RegisterListener() => base.EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Subscribe(delegate (H5QuoteCodeMessage msg) {
            if ((this.subscribedCode.ProdCode != msg.QuoteCode.ProdCode) || (this.subscribedCode.MarketCode != msg.QuoteCode.MarketCode))
            {
                this.subscribedCode = msg.QuoteCode;
                this.DisplayData(this.hKPriceInfos, this.subscribedCode);
            }
        }, msg => msg.GroupId == base.GroupId);

        /// <summary>
        /// Filtering branches: a market code ending in MarketCode.HKFuture keeps type '9' if it
        /// maps to MarketExchangeType.HKFuture, else '8'. A code that maps to HKFuture without that
        /// suffix keeps '5'. Any other non-empty code keeps '2'.
        /// </summary>
        private void DisplayData(List<HKPriceQryResponse> result, QUABERIX.Common.Models.QuoteCode subscribedCode)
        {
            List<HKPriceQryResponse> oldLst = null;
            // A null or empty result still yields an empty list, which is published and bound so
            // that listeners clear.
            if (result == null || result.Count == 0)
            {
                oldLst = new List<HKPriceQryResponse>();
            }
            else if (string.IsNullOrEmpty(subscribedCode.ProdCode) || string.IsNullOrEmpty(subscribedCode.MarketCode))
            {
                // An incomplete quote code keeps every row whose type is one of the four used by
                // the narrower branches.
                oldLst = new List<HKPriceQryResponse>(
                    result.FindAll(r => r.SpreadType == '2'
                    || r.SpreadType == '5'
                    || r.SpreadType == '8'
                    || r.SpreadType == '9'));
            }
            else if (subscribedCode.MarketCode.EndsWith(MarketCode.HKFuture))
            {
                if (MarketExchangeTypeHelper.MarketCodeToExchangeType(subscribedCode.MarketCode) == MarketExchangeType.HKFuture)
                {
                    oldLst = new List<HKPriceQryResponse>(
                    result.FindAll(r => r.SpreadType == '9'));
                }
                else
                {
                    oldLst = new List<HKPriceQryResponse>(
                        result.FindAll(r => r.SpreadType == '8'));
                }
            }
            else if (MarketExchangeTypeHelper.MarketCodeToExchangeType(subscribedCode.MarketCode) == MarketExchangeType.HKFuture)
            {
                oldLst = new List<HKPriceQryResponse>(
                result.FindAll(r => r.SpreadType == '5'));
            }
            else
            {
                oldLst = new List<HKPriceQryResponse>(
                    result.FindAll(r => r.SpreadType == '2'));
            }

            HKPriceMessage msg = new HKPriceMessage();
            msg.HKPriceInfos = oldLst;
            // The message carries the same list instance used to build the bound collection below.
            this.EventAggregator.GetEvent<PubSubEvent<HKPriceMessage>>().Publish(msg);
            this.HKPriceInfos = new ObservableCollection<HKPriceQryResponse>(oldLst);
        }

        protected override async Task Refresh()
        {
            var tempResult = await Query();
            // On failure, the earlier cache and display are kept and an error box is shown.
            if (!tempResult.HasError)
            {
                this.hKPriceInfos = new List<HKPriceQryResponse>(tempResult.Result);
                this.DisplayData(this.hKPriceInfos, this.subscribedCode);
            }
            else
            {
                MessageBox.Error(tempResult.ErrorInfo, "查询错误！");
            }
        }

        protected override async Task HandleInit()
        {
            var result = await Query();
            if (!result.HasError)
            {
                this.hKPriceInfos = new List<HKPriceQryResponse>(result.Result);
                this.DisplayData(this.hKPriceInfos, this.subscribedCode);
            }
            else
            {
                // Unlike Refresh, a failed initial query clears the display silently and leaves
                // the cache unchanged.
                this.HKPriceInfos = new ObservableCollection<HKPriceQryResponse>();
            }
        }

        private async Task<Reply<HKPriceQryResponse>> Query()
        {
            HKPriceQryRequest hkPriceQryRequest = new HKPriceQryRequest(this.SecuUser);
            // The request always sends the null character as spread type. Narrowing by type
            // happens locally in DisplayData.
            hkPriceQryRequest.SpreadType = '\0';
            return await this.SecuUser.Api.QueryHKPrice(hkPriceQryRequest);
        }

        private async Task AutoRefresh()
        {
            await this.OnRefresh();
        }

        private async void HandleInit(InitDataMessage msg)
        {
            await this.OnHandleInit();
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            // Each InitDataMessage runs the init query on a background thread through the async
            // void handler above.
            base.SubscribeMessage(new Action<InitDataMessage>(this.HandleInit), null, ThreadOption.BackgroundThread);
        }
    }
}
