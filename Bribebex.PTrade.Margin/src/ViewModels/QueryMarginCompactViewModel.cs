/*
 * Shows the margin compact flow records for CreUser in a query plugin. On open it subscribes to
 * InitDataMessage and awaits OnRefresh. Refresh and HandleInit each send a
 * MarginCompactFlowQryRequest and replace CompactInfos with the results. On failure, Refresh also
 * shows the error in a message box, while HandleInit only empties the list.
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
    /// MEF exports this as an IPlugin under this contract name, and NonShared gives each import its
    /// own instance and its own CompactInfos.
    /// </summary>
    [Export("QueryMarginCompactViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryMarginCompactViewModel : QueryPlugin
    {
        /// <summary>
        /// 融资融券合约信息集合.
        /// </summary>
        public ObservableCollection<MarginCompactFlowQryResponse> CompactInfos
        {
            get { return GetValue(() => CompactInfos); }
            set { SetValue(() => CompactInfos, value); }
        }

        public QueryMarginCompactViewModel()
        {
            // Starts empty, so reads made before the first query completes see an empty list.
            CompactInfos = new ObservableCollection<MarginCompactFlowQryResponse>();
        }

        public override async void OnOpened()
        {
            // The handler runs on a background thread and ignores the message's contents.
            SubscribeMessage<InitDataMessage>(OnInitDataMessage, null, ThreadOption.BackgroundThread);
            await OnRefresh();
        }

        protected override async Task Refresh()
        {
            MarginCompactFlowQryRequest mq = new MarginCompactFlowQryRequest(CreUser);
            Reply<MarginCompactFlowQryResponse> reply = await CreUser.Api.QueryMarginCompactFlow(mq);
            if (reply.HasError)
            {
                // Replacing the list with an empty one on error keeps rows from an earlier query
                // off the view.
                CompactInfos = new ObservableCollection<MarginCompactFlowQryResponse>();
                MessageBox.Error(reply.ErrorInfo, "查询出现错误!");
                return;
            }
            CompactInfos = new ObservableCollection<MarginCompactFlowQryResponse>(reply.Result);
        }

        protected override async Task HandleInit()
        {
            MarginCompactFlowQryRequest mq = new MarginCompactFlowQryRequest(CreUser);
            Reply<MarginCompactFlowQryResponse> reply = await CreUser.Api.QueryMarginCompactFlow(mq);
            if (reply.HasError)
            {
                // Unlike Refresh, no message box is shown here.
                CompactInfos = new ObservableCollection<MarginCompactFlowQryResponse>();
                return;
            }
            CompactInfos = new ObservableCollection<MarginCompactFlowQryResponse>(reply.Result);
        }

        private async void OnInitDataMessage(InitDataMessage message)
        {
            await OnHandleInit();
        }
    }
}
