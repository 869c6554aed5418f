/*
 * Represents a trading-channel account that keeps its session alive and cancels orders in batches
 * over an asynchronous callback channel. The constructor subscribes to the UfxCallback withdraw
 * and error events, and Logout unsubscribes them, so the instance only receives callbacks between
 * those two calls. LoadData must run first: it creates TradeData, which the heartbeat loop reads,
 * and then starts that loop. The loop refreshes UserToken and calls ReLogin when a call reports
 * ConnectApiFail. BatchWithdraw registers each request in _withdrawRequests under a new request id
 * and sends it. It then blocks until the callback handlers count every reply down or 30 seconds
 * pass, and finally builds a summary and removes its entries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TORREBEX.WPF.Core;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    ///     交易通道账号信息
    /// </summary>
    public class SwapUser : User
    {
        /// <summary>
        /// Error number in heartbeat, contract and fund replies that makes the heartbeat loop call
        /// ReLogin; any other error number is only logged.
        /// </summary>
        private const int ConnectApiFail = -10000;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SwapUser()
        {
            // Created before the handlers are subscribed, so a callback arriving right after
            // subscription already finds the dictionary.
            _withdrawRequests = new Dictionary<int, BatchRequestModel<SwapSecuWithdrawResponse>>();
            UfxCallback.OnWithdrawResponse += HandleWithdrawResponse;
            UfxCallback.OnErrorResponse += HandleErrorResponse;
        }

        /// <summary>
        /// Set by Logout and read by the heartbeat task on another thread; volatile makes the loop
        /// see the change at its next check.
        /// </summary>
        private volatile bool _loggedOut;

        /// <summary>
        ///     下单API
        /// </summary>
        public ISwapApi Api
        {
            // Casts the shared TradeApi; if it holds an object that is not an ISwapApi, the getter
            // throws InvalidCastException.
            [MethodImpl(MethodImplOptions.NoInlining)] get => (ISwapApi)TradeApi;
            [MethodImpl(MethodImplOptions.NoInlining)] set => TradeApi = value;
        }

        /// <summary>
        ///     节点类型
        /// </summary>
        public SwapNodeType SwapNodeType { get; set; }

        /// <summary>
        ///     交易相关数据
        /// </summary>
        public SwapTradeData TradeData { get; set; }

        /// <summary>
        ///     加载相关数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void LoadData()
        {
            // TradeData must exist and be initialised before the heartbeat starts, because every
            // beat reads it.
            TradeData = new SwapTradeData(this);
            TradeData.InitData();
            StartHeartBeatTask();
        }

        /// <summary>
        ///     注销并销毁账户对象
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override async void Logout()
        {
            // Set first so the heartbeat loop exits at its next check; unsubscribing then stops
            // withdraw callbacks reaching this instance.
            _loggedOut = true;
            UfxCallback.OnWithdrawResponse -= HandleWithdrawResponse;
            UfxCallback.OnErrorResponse -= HandleErrorResponse;
            SwapLogoutRequest request = new SwapLogoutRequest(this)
            {
                UserToken = UserToken
            };
            Reply<SwapLogoutResponse> result = await Api.SwapLogout(request);
            if (result.HasError)
            {
                UcfContext.LogError(result.ErrorInfo);
            }
        }

        /// <summary>
        ///     重新登录
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override async Task<Reply> ReLogin()
        {
            // Rebuilds a login from the stored credentials. On success it replaces UserToken; on
            // failure it shows a notification and keeps the old token. The reply is returned
            // either way.
            SwapLoginRequest request = new SwapLoginRequest();
            request.OpEntrustWay = OpEntrustWay;
            request.FundAccount = FundAccount;
            request.Password = Password;
            request.ClientMAC = ClientMAC;
            request.AssetProp = 'a';
            Reply<SwapLoginResponse> result = await Api.SwapLogin(request);
            if (result.HasError)
            {
                Notification.Error(string.Format(Properties.Resources.Error_LoginApi, result.ErrorInfo, FundAccount));
            }
            else
            {
                UserToken = result.Response.UserToken;
            }
            return result;
        }

        /// <summary>
        ///     心跳和重连
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartHeartBeatTask()
        {
            Task.Run(async () =>
            {
                while (!_loggedOut)
                {
                    // The first beat comes one minute after LoadData. The loop runs until the
                    // account logs out.
                    Thread.Sleep(60000);
                    if (_loggedOut)
                    {
                        break;
                    }
                    try
                    {
                        Reply<SwapHeartBeatResponse> result = await Api.SwapHeartBeat(new SwapHeartBeatRequest(this));
                        if (result.HasError)
                        {
                            // Only a connection failure triggers ReLogin. The error is logged
                            // afterwards in every error case.
                            if (result.ErrorNo == ConnectApiFail)
                            {
                                await ReLogin();
                            }
                            UcfContext.LogError($"{result.ErrorInfo},{result.ErrorNo}");
                        }
                        else
                        {
                            UserToken = result.Response.UserToken;
                        }
                        // ZX nodes keep the session active by reloading the contract id relation;
                        // other nodes query funds instead.
                        if (SwapNodeType == SwapNodeType.ZX)
                        {
                            Reply reply = await TradeData.InitContractIdRelation();
                            if (reply.HasError)
                            {
                                if (reply.ErrorNo == ConnectApiFail)
                                {
                                    UcfContext.LogError($"{reply.ErrorInfo},{reply.ErrorNo}");
                                    await ReLogin();
                                }
                            }
                            else if (!string.IsNullOrEmpty(result.Response.UserToken))
                            {
                                UserToken = result.Response.UserToken;
                            }
                        }
                        else
                        {
                            Reply fundResult = await Api.SwapFundQry(new SwapFundQryRequest(this)
                            {
                                ContractId = TradeData.ContractInfos?.FirstOrDefault()?.ContractId
                            });
                            if (fundResult.HasError)
                            {
                                if (fundResult.ErrorNo == ConnectApiFail)
                                {
                                    UcfContext.LogError($"{fundResult.ErrorInfo},{fundResult.ErrorNo}");
                                    await ReLogin();
                                }
                            }
                            else if (!string.IsNullOrEmpty(result.Response.UserToken))
                            {
                                UserToken = result.Response.UserToken;
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Any exception is logged and swallowed, so the loop carries on to the
                        // next beat.
                        UcfContext.LogException(ex);
                    }
                };
            });
        }

        /// <summary>
        /// Cancels a list of orders together. The returned Responses list follows the order of
        /// requests, SuccessNum and FailNum add up to requests.Count, and the reply carries an
        /// error message only when at least one item failed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<SwapBatchWithdrawResponse>> BatchWithdraw(IList<SwapSecuWithdrawRequest> requests)
        {
            // Request ids are kept in the same order as requests, so index i links each request to
            // its callback entry.
            List<int> list = new List<int>();
            await Task.Run(() =>
            {
                // An empty list skips sending and waiting; the tally below then does nothing and
                // returns a reply without error.
                if (requests.Count > 0)
                {
                    AutoResetEvent handle = new AutoResetEvent(false);
                    // One shared counter starts at requests.Count and is decremented by each
                    // success or error callback; the last one signals the handle.
                    BatchEvent eventItem = new BatchEvent()
                    {
                        EventHandle = handle,
                        WaitCount = requests.Count
                    };
                    foreach (SwapSecuWithdrawRequest request in requests)
                    {
                        BatchRequestModel<SwapSecuWithdrawResponse> model = new BatchRequestModel<SwapSecuWithdrawResponse>();
                        model.Event = eventItem;
                        int requestId = RequestId.New();
                        list.Add(requestId);
                        // The entry is registered before sending, so even a very fast callback
                        // finds it; the lock is needed because handlers read the dictionary from
                        // the callback thread.
                        lock (_withdrawLock)
                        {
                            this._withdrawRequests.Add(requestId, model);
                        }
                        ((SwapApi)this.Api).SwapSecuWithdrawAsync(request, requestId);
                    }
                    // Waits at most 30 seconds. After a timeout, the tally still reads every
                    // entry, including any that no callback has filled.
                    handle.WaitOne(30000);
                }
            });
            StringBuilder builder = new StringBuilder();
            Reply<SwapBatchWithdrawResponse> result = new Reply<SwapBatchWithdrawResponse>();
            // Example: three requests answered with an error, an empty OrderId and an OrderId give
            // SuccessNum 1 and FailNum 2. The message then starts with a header totalling 3,
            // followed by two failure lines.
            for (int i = 0; i < requests.Count; i++)
            {
                try
                {
                    Reply<SwapSecuWithdrawResponse> itemResult;
                    lock (_withdrawLock)
                    {
                        itemResult = _withdrawRequests[list[i]].Reply;
                    }
                    result.Response.Responses.Add(itemResult.Response);
                    if (itemResult.HasError)
                    {
                        result.Response.FailNum += 1;
                        builder.AppendLine($"用户申请编号：{requests[i].OrderId}下单失败，原因:{itemResult.ErrorInfo}");
                    }
                    else
                    {
                        // A reply without error still counts as failed unless
                        // HandleWithdrawResponse stored an entrust number in OrderId.
                        if (string.IsNullOrEmpty(itemResult.Response.OrderId))
                        {
                            result.Response.FailNum += 1;
                            builder.AppendLine($"用户申请编号：{requests[i].OrderId}下单失败");
                        }
                        else
                        {
                            result.Response.SuccessNum += 1;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    UcfContext.LogException(ex);
                    result.Response.FailNum += 1;
                    builder.AppendLine($"用户申请编号：{requests[i].OrderId}下单失败");
                }
            }
            // Removing the batch's ids means callbacks that arrive late find no entry and are
            // ignored.
            lock (_withdrawLock)
            {
                foreach (int requestId in list)
                {
                    _withdrawRequests.Remove(requestId);
                }
            }
            if (result.Response.FailNum > 0)
            {
                // The summary line goes in front of the per-order lines; a batch with no failures
                // returns no error at all.
                builder.Insert(0, $"此笔交易共{result.Response.SuccessNum+result.Response.FailNum}笔，成功{result.Response.SuccessNum}笔，失败{result.Response.FailNum}笔");
                result.SetError(builder.ToString());
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleWithdrawResponse(WithdrawResponse response, int functionId, int requestId)
        {
            // Callbacks for any other function id are ignored.
            if (functionId == 363018)
            {
                BatchRequestModel<SwapSecuWithdrawResponse> sec;
                lock (_withdrawLock)
                {
                    // TryGetValue yields null for ids that are unknown or already removed, so such
                    // callbacks change nothing.
                    this._withdrawRequests.TryGetValue(requestId, out sec);
                }
                if (sec != null)
                {
                    // The entrust number becomes OrderId, which BatchWithdraw uses to decide that
                    // the cancel succeeded.
                    sec.Reply.Response.OrderId = response.EntrustNo;
                    BatchEvent mds = sec.Event;
                    // Interlocked keeps the count exact when callbacks arrive at the same time;
                    // only the callback that takes it to zero or below wakes the waiting task.
                    if (Interlocked.Decrement(ref mds.WaitCount) <= 0)
                    {
                        mds.EventHandle.Set();
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleErrorResponse(int errorNo, string errorInfo, int functionId, int requestId)
        {
            if (functionId == 363018)
            {
                BatchRequestModel<SwapSecuWithdrawResponse> sec;
                lock (_withdrawLock)
                {
                    this._withdrawRequests.TryGetValue(requestId, out sec);
                }
                if (sec != null)
                {
                    // Marks the item as failed, then counts down the same way, so an error reply
                    // also ends the wait.
                    sec.Reply.SetError(errorNo, errorInfo);
                    BatchEvent uly = sec.Event;
                    if (Interlocked.Decrement(ref uly.WaitCount) <= 0)
                    {
                        uly.EventHandle.Set();
                    }
                }
            }
        }

        /// <summary>
        /// Maps a request id to its pending cancel; every access goes through _withdrawLock.
        /// </summary>
        Dictionary<int, BatchRequestModel<SwapSecuWithdrawResponse>> _withdrawRequests;

        private readonly object _withdrawLock = new object();
    }
}
