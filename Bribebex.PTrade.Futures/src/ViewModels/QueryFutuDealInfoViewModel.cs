/*
 * Queries deal records for the futures user and reports failures in a message box. OnOpened
 * subscribes OnRefreshing to the initial-data message on a background thread, so a query starts
 * when that message is published. Refresh runs the same query, clearing IsIdle before the call and
 * setting it again afterwards.
 */
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Futures.ViewModels
{
    [NeedUser(UserType = UserType.Futu)]
    [Export("QueryFutuDealInfoViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryFutuDealInfoViewModel : Bribebex.PTrade.Core.QueryPlugin
    {
        #region OnOpened - Refresh

        /// <summary>
        /// 当界面初始化时，请使用EventAggregator来触发查询
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            //注册初始化数据消息的回调，用于触发查询
            this.EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().Subscribe(OnRefreshing, null, ThreadOption.BackgroundThread);
        }

        /// <summary>
        /// 重载Refresh事件
        /// 在该事件中查询成交信息，查询失败时提示错误
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected async override Task Refresh()
        {
            // IsIdle is set back to true only if the awaited query returns instead of throwing.
            this.IsIdle = false;
            var reply = await this.FutuUser.TradeData.QueryDealInfo();
            if(reply.HasError)
            { 
                Bribebex.WPF.Core.MessageBox.Error(reply.ErrorInfo, "提示");
            }
            this.IsIdle = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public QueryFutuDealInfoViewModel()
	    {
	        
	    }	

        /// <summary>
        /// 当收到初始化数据消息时触发
        /// 在该事件中查询成交信息
        /// </summary>
        /// <param name="msg">初始化数据消息</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnRefreshing(InitDataMessage msg)
        {
            // A query error on an initial-data message is shown to the user.
            var reply = await this.FutuUser.TradeData.QueryDealInfo();
            // Unlike Refresh, this path leaves IsIdle unchanged; being async void, the publisher
            // does not await it.
            if(reply.HasError)
            {
                Bribebex.WPF.Core.MessageBox.Error(reply.ErrorInfo, "提示");
            }
        }

        #endregion
    }
}
