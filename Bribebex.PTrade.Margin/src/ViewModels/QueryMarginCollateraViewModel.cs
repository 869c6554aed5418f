/*
 * Loads margin collateral stock records through the user's trading API and shows them filtered by
 * a search text. Refresh and init handling both fetch the full list into a private cache and then
 * run the filter, which rebuilds the bound collection from that cache. The search command reruns
 * only the filter, without querying again. Opening the view subscribes to init messages and then
 * triggers the first fetch.
 */
namespace Bribebex.PTrade.Margin.ViewModels
{
    using Bribebex.PTrade.Core;
    using Bribebex.TradeApi;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using System.ComponentModel.Composition;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.WPF.Core;

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryMarginCollateraViewModel", typeof(IPlugin))]
    public class QueryMarginCollateraViewModel : QueryPlugin
    {
        /// <summary>
        /// Full unfiltered query result; StockInfos is always rebuilt from this list, so filtering
        /// never loses records.
        /// </summary>
        private List<MarglorneVexInfoQryResponse> _stockInfos;
        public string SearchText
        {
            get { return GetValue(() => SearchText); }
            set { SetValue(() => SearchText, value); }
        }

        public ObservableCollection<MarglorneVexInfoQryResponse> StockInfos
        {
            get { return GetValue(() => StockInfos); }
            set { SetValue(() => StockInfos, value); }
        }


        public QueryMarginCollateraViewModel()
        {
            this._stockInfos = new List<MarglorneVexInfoQryResponse>();
            this.StockInfos = new ObservableCollection<MarglorneVexInfoQryResponse>();
        }

        public override async void OnOpened()
        {
            // Init messages are handled on the UI thread, so HandleInit and its property updates
            // run on the same thread as refresh and search.
            this.SubscribeMessage<InitDataMessage>(this.HandleInit, null, ThreadOption.UIThread);
            await this.OnRefresh();
        }

        protected override async Task Refresh()
        {
            var stockInfoQryRequest = new MarglorneVexInfoQryRequest(this.CreUser);
            var askRsp = await this.CreUser.Api.QueryMarglorneVexInfo(stockInfoQryRequest);
            if (askRsp.HasError)
            {
                // On a failed query the shown list is emptied, while the cached list keeps its
                // previous contents.
                this.StockInfos = new ObservableCollection<MarglorneVexInfoQryResponse>();
                MessageBox.Error(askRsp.ErrorInfo, "Error");
            }
            else
            {
                // Cache first, then filter, so the current SearchText applies to the new data.
                this._stockInfos = askRsp.Result;
                this.QueryMarginCollatera();
            }
        }

        protected override async Task HandleInit()
        {
            var stockInfoQryRequest = new MarglorneVexInfoQryRequest(this.CreUser);
            var askRsp = await this.CreUser.Api.QueryMarglorneVexInfo(stockInfoQryRequest);
            if (askRsp.HasError)
            {
                // Unlike Refresh, an init failure only empties the list and shows no error box.
                this.StockInfos = new ObservableCollection<MarglorneVexInfoQryResponse>();
            }
            else
            {
                this._stockInfos = askRsp.Result;
                this.QueryMarginCollatera();
            }
        }

        public ICommand SearchCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // IsIdle keeps a repeated search from running while another is in progress.
                    if (this.IsIdle)
                    {
                        this.IsIdle = false;
                        this.QueryMarginCollatera();
                        this.IsIdle = true;
                    }
                });
            }
        }

        private void QueryMarginCollatera()
        {
            var stockInfos = this._stockInfos;
            // A null or empty search text shows every cached record.
            if (!String.IsNullOrEmpty(this.SearchText))
            {
                // Contains is case-sensitive, so with SearchText "60" a code "600000" matches, but
                // a name must match the text's exact case.
                stockInfos = stockInfos.Where((info) => info.StockCode.Contains(this.SearchText) || info.StockName.Contains(this.SearchText)).ToList();
            }
            // A new collection is assigned instead of changing the old one, so the view receives
            // the whole filtered list through the property setter.
            this.StockInfos = new ObservableCollection<MarglorneVexInfoQryResponse>(stockInfos);
        }

        private async void HandleInit(InitDataMessage message)
        {
            await this.OnHandleInit();
        }
    }
}
