/*
 * Loads the margin account's new-share purchase quotas and exposes them as a bound collection.
 * Opening the plugin subscribes to InitDataMessage on a background thread and then runs a refresh.
 * Manual refresh and init both go through LoadPurchaseQuota and differ only in whether a query
 * error shows a message box. Rows that lack a stock account get one filled from trade data by
 * exchange type. The rows are then copied into a new ObservableCollection on the UI thread.
 */
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("MarginNewShareUsableQueryViewModel", typeof(IPlugin))]
    public class MarginNewShareUsableQueryViewModel : QueryPlugin
    {

        public MarginNewShareUsableQueryViewModel()
        {
            
            this.purchaseQuotaInfos = new List<PurchaseQuotaQryResponse>();
        }

        public override async void OnOpened()
        {
           
            // The init subscription is registered before the first refresh is awaited, so an init
            // message that arrives during that load still triggers a reload.
            SubscribeMessage<InitDataMessage>(c_InitHandler, null, ThreadOption.BackgroundThread);
            await this.OnRefresh();
        }


        public ObservableCollection<PurchaseQuotaQryResponse> PurchaseQuotaInfos
        {
            get { return GetValue(() => PurchaseQuotaInfos); }
            set { SetValue(() => PurchaseQuotaInfos, value); }
        }

        /// <summary>
        /// This is a staging buffer, cleared at the start of each load; the bound property always
        /// receives a separate copy of it.
        /// </summary>
        public List<PurchaseQuotaQryResponse> purchaseQuotaInfos;

        protected override async Task Refresh()
        {
            await LoadPurchaseQuota();
        }



        protected override async Task HandleInit()
        {
          // The init path passes false, so an init-time query error shows no box and leaves the
          // displayed rows unchanged.
          await LoadPurchaseQuota(false);
        }

        async Task LoadPurchaseQuota(bool isPopError = true)
        {
            // Clearing happens before the query. On an error or an empty result, the buffer stays
            // empty while the bound collection keeps whatever it held before, except in the
            // error-popup case below.
            this.purchaseQuotaInfos.Clear();

           
                var result = await QueryPurchaseQuota();
            if (result.HasError)
            {
                if (isPopError)
                {

                    this.PurchaseQuotaInfos =
                                    new ObservableCollection<PurchaseQuotaQryResponse>();
                    Bribebex.WPF.Core.MessageBox.Error(result.ErrorInfo, "融资融券");
                }

            }
            else
            {
                // A successful but empty result assigns nothing, so the grid keeps its previous
                // rows.
                if (result.Result.Count > 0)
                {
                    var purchaseQuotaInfo = result.Result;

                    foreach (var item in purchaseQuotaInfo)
                    {
                        // Lookups run one row at a time. For example, two rows with empty accounts
                        // cause two awaited GetStockAccountInfo calls, each using that row's
                        // ExchangeType.
                        if (string.IsNullOrEmpty(item.StockAccount))
                        {
                            var stockAccount = await CreUser.TradeData.GetStockAccountInfo(item.ExchangeType);
                            item.StockAccount = stockAccount;
                        }
                    }

                    this.purchaseQuotaInfos.AddRange(purchaseQuotaInfo);

                    // The preceding awaits may resume off the UI thread, so the bound property is
                    // replaced here on the UI thread with a fresh collection built from the
                    // buffer.
                    Execute.OnUIThread(() =>
                    {
                        this.PurchaseQuotaInfos =
                                        new ObservableCollection<PurchaseQuotaQryResponse>(this.purchaseQuotaInfos);
                    });
                }


            }
            
        }

        async Task<Reply<PurchaseQuotaQryResponse>> QueryPurchaseQuota()
        {
            var request = new PurchaseQuotaQryRequest(CreUser);
            return await CreUser.Api.QueryMarginPurchaseQuota(request);
        }

       
     

     

        /// <summary>
        /// The message handler is async void; it only forwards to the base OnHandleInit.
        /// </summary>
        private async void c_InitHandler(InitDataMessage obj)
        {
            await OnHandleInit();
        }
    }
}
