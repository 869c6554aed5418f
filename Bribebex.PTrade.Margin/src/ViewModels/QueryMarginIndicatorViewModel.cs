/*
 * Shows the margin indicator records for CreUser in a query plugin. On open it subscribes to
 * InitDataMessage and awaits OnRefresh. Refresh and HandleInit each build a MarginIndicatorRequest
 * from CreUser, query it, and assign a new MarginIndicators collection built from the reply. On
 * failure, Refresh also shows the error text in a message box with no caption, while HandleInit
 * only empties the list.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Controls;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a new instance for each import of this IPlugin contract.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryMarginIndicatorViewModel", typeof(IPlugin))]
    public class QueryMarginIndicatorViewModel : QueryPlugin
    {
        /// <summary>
        /// 融资融券指标实体主数据集合.
        /// </summary>
        public ObservableCollection<MarginIndicatorResponse> MarginIndicators
        {
            get { return GetValue(() => MarginIndicators); }
            set { SetValue(() => MarginIndicators, value); }
        }

        public QueryMarginIndicatorViewModel()
        {
            // Starts empty, so reads made before the first reply see no rows.
            MarginIndicators= new ObservableCollection<MarginIndicatorResponse>();
        }

        public override async void OnOpened()
        {
            // Subscribed without a thread option, unlike the compact flow view.
            SubscribeMessage<InitDataMessage>(OnInitDataMessage);
            await OnRefresh();
        }

        protected override async Task Refresh()
        {
            MarginIndicatorRequest mq = new MarginIndicatorRequest(CreUser);
            Reply<MarginIndicatorResponse> reply = await CreUser.Api.QueryMarginIndicator(mq);
            if (reply.HasError)
            {
                // Any earlier rows are dropped on error instead of being kept alongside the
                // message.
                MarginIndicators = new ObservableCollection<MarginIndicatorResponse>();
                MessageBox.Error(reply.ErrorInfo);
                return;
            }
            MarginIndicators = new ObservableCollection<MarginIndicatorResponse>(reply.Result);
        }

        protected override async Task HandleInit()
        {
            MarginIndicatorRequest mq = new MarginIndicatorRequest(CreUser);
            Reply<MarginIndicatorResponse> reply = await CreUser.Api.QueryMarginIndicator(mq);
            if (reply.HasError)
            {
                // The failure is silent here, with only an emptied list.
                MarginIndicators = new ObservableCollection<MarginIndicatorResponse>();
                return;
            }
            MarginIndicators = new ObservableCollection<MarginIndicatorResponse>(reply.Result);
        }

        private async void OnInitDataMessage(InitDataMessage message)
        {
            await OnHandleInit();
        }
    }
}
