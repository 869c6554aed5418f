/*
 * A query plugin, exported under a fixed contract name with a new instance per import, that asks
 * the user's trade data to query stock accounts on initialization and on refresh.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 交易账户
    /// </summary>
    [Export("QueryStockAccountViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryStockAccountViewModel : QueryPlugin, IQueryCapitalPlugin
    {
        /// <summary>
        /// 构造器
        /// </summary>
        public QueryStockAccountViewModel()
        {
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        protected override async Task Refresh()
        {
            // Only this refresh path checks the reply; a failure shows its error text in a message
            // box and ends the refresh.
            Reply reply = await SecuUser.TradeData.QueryStockAccount();
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "Error");
                return;
            }
        }

        /// <summary>
        /// 处理初始化
        /// </summary>
        protected override async Task HandleInit()
        {
            // The reply is discarded, so an initialization failure shows no message.
            await SecuUser.TradeData.QueryStockAccount();
        }

        /// <summary>
        /// 注册消息
        /// </summary>
        protected override void RegisterMessages()
        {
            // Keeps the base class's subscriptions before adding this one.
            base.RegisterMessages();
            // Each InitDataMessage runs OnHandleInit on a background thread.
            SubscribeMessage<InitDataMessage>(async (e) =>
            {
                await OnHandleInit();
            }, null, ThreadOption.BackgroundThread);
        }
    }
}
