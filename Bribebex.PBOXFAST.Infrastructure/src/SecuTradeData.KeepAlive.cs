/*
 * Sends a heartbeat to the trade API every 30 seconds in the background, logging and surfacing any
 * failure, and wraps the order and deal queries so that their errors are logged instead of
 * returned.
 */
using Bribebex.TradeApi;
using System;
using System.Threading;
using System.Threading.Tasks;
using TORREBEX.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public partial class SecuTradeData : TradeData
    {
        // 监听通道连接
        public void KeepAlive()
        {
            Task.Factory.StartNew(async () =>
            {
                // The loop has no exit, so each call to KeepAlive starts another endless heartbeat
                // loop.
                while (true)
                {
                    // The wait comes before the heartbeat, so the first check runs 30 seconds
                    // after the call.
                    Thread.Sleep(30000);
                    Reply<HeartBeatResponse> reply = await User.Api.HeartBeat(new HeartBeatRequest(User));
                    // A failed heartbeat is reported but does not stop the loop, so it is retried
                    // on the next cycle.
                    if (reply.HasError)
                    {
                        UcfContext.LogError(reply.ErrorInfo, null);
                        Notification.Error(string.Format("心跳包连接异常通道可能断开{0}", reply.ErrorInfo));
                    }
                }
            }, TaskCreationOptions.LongRunning);
        }

        public async Task QueryActualOrderInfo()
        {
            // Only the reply's error state is checked here; any other result is ignored.
            Reply reply = await QueryEntrustInfo();
            if (reply.HasError)
            {
                LogHelper.LogError(string.Format("查询委托委托查询{0}", reply.ErrorInfo), null);
            }
        }

        public async Task QueryActualDealInfo()
        {
            Reply reply = await QueryDealInfo();
            if (reply.HasError)
            {
                LogHelper.LogError(string.Format("委托查询报错{0}", reply.ErrorInfo), null);
            }
        }
    }
}
