/*
 * Exported as a non-shared plugin, this view model loads the current user's margin debt change
 * records from the trade API and exposes them as a bindable observable collection. Opening the
 * plugin subscribes to init-data messages and then runs one refresh. Each later init-data message
 * triggers another refresh. Every refresh builds a new list and a new collection rather than
 * editing the old ones, so bindings see a single property change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    [Export("QueryMarginDebtsChangeViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryMarginDebtsChangeViewModel : QueryPlugin
    {
        public ObservableCollection<MarginDebtsChangeQryResponse> DebtsChangeInfos { get => GetValue(() => DebtsChangeInfos); set => SetValue(() => DebtsChangeInfos, value); }

        public QueryMarginDebtsChangeViewModel()
        {
            this.datas = new List<MarginDebtsChangeQryResponse>();
            DebtsChangeInfos = new ObservableCollection<MarginDebtsChangeQryResponse>();
        }

        public override async void OnOpened()
        {
            // The handler runs on the publishing thread, so a refresh started by a message sets
            // the collection from that thread.
            this.SubscribeMessage<InitDataMessage>(OnInitData, null, ThreadOption.PublisherThread);

            await this.OnRefresh();
        }

        protected override async Task Refresh()
        {
            var req = new MarginDebtsChangeQryRequest(CreUser);

            var resp = await CreUser.Api.QueryMarginDebtsChange(req);

            // On an error the list is replaced with an empty one and no message is shown, so the
            // view clears without notice.
            if (resp.HasError == false)
            {
                this.datas = new List<MarginDebtsChangeQryResponse>(resp.Result);
            }
            else
            {
                this.datas = new List<MarginDebtsChangeQryResponse>();
            }

            DebtsChangeInfos = new ObservableCollection<MarginDebtsChangeQryResponse>(datas);
        }

        private async void OnInitData(InitDataMessage message)
        {
            await this.OnRefresh();
        }
        
        List<MarginDebtsChangeQryResponse> datas;



    }
}
