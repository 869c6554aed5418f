/*
 * Capital tab: when opened it subscribes to data-reload messages on the UI thread and then queries
 * the futures balance. Both paths go through Refresh, which shows an error dialog when the reply
 * reports one and reads nothing else from the reply here.
 */
using DevExpress.Xpf.Grid;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Futures.ViewModels
{
    /// <summary>
    /// 期货资金信息ViewModel
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryFutuCapitalViewModel", typeof (IPlugin))]
    [NeedUser(UserType = UserType.Futu)]
    public class QueryFutuCapitalViewModel : QueryPlugin
    {
        /// <summary>
        /// Subscribing before the first query means reload messages that arrive after opening
        /// trigger another balance query.
        /// </summary>
        public override async void OnOpened()
        {
            SubscribeMessage();
            await Refresh();
        }

        protected override async Task Refresh()
        {
            var reply = await FutuUser.TradeData.QueryBalanceInfo();
            // A reply without an error ends the method with nothing shown.
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "错误提示");
            }
        }

        private void SubscribeMessage()
        {

            // Errors from this reload are shown the same way as the ones from Refresh.
            EventAggregator
                 .GetEvent<PubSubEvent<InitDataMessage>>()
                 .Subscribe(async s => await Refresh(), null, ThreadOption.UIThread);
        }

        public QueryFutuCapitalViewModel()
        {
        }
    }
}
