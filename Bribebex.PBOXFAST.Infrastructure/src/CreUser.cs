/*
 * Manages a margin trading user's session: LoadData builds the trade data and hooks the callbacks,
 * optional 60-second timers probe the session and log in again on failure, and batch entrust and
 * withdraw calls are sent. A batch call registers one model per request id in a shared dictionary,
 * fires asynchronous API calls, and blocks on a shared event until the callback handlers have
 * counted every reply down or 30 seconds pass. The entrust, withdraw and error handlers fill those
 * models under _batchLock, the lock the batch methods and ClearBatchModels also take. Logout stops
 * the timers and detaches the handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using TORREBEX.WPF.Core;
using Bribebex.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class CreUser : User
    {
        /// <summary>
        /// Always returns true for this user type, overriding the base class value.
        /// </summary>
        protected override bool NeedChallenge => true;

        /// <summary>
        /// 用户相关联的交易数据
        /// </summary>
        public CreTradeData TradeData { get; private set; }

        #region 函数

        /// <summary>
        /// 加载数据
        /// </summary>
        public override void LoadData()
        {
            //初始化交易数据
            TradeData = new CreTradeData(this);
            // Trade data is created and initialised before the callbacks are hooked and the timers
            // start, so handlers and heartbeats that use TradeData find it set.
            TradeData.InitData();

            // The constructor already subscribed each handler once; removing one copy before
            // adding it again leaves exactly one subscription per event, even if LoadData runs
            // more than once, so a callback is not handled twice.
            UfxCallback.OnEntrustResponse -= new OnEntrustResponse(HandleEntrustResponse);
            UfxCallback.OnWithdrawResponse -= new OnWithdrawResponse(HandleWithdrawResponse);
            UfxCallback.OnErrorResponse -= new OnErrorResponse(HandleErrorResponse);
            UfxCallback.OnEntrustResponse += new OnEntrustResponse(HandleEntrustResponse);
            UfxCallback.OnWithdrawResponse += new OnWithdrawResponse(HandleWithdrawResponse);
            UfxCallback.OnErrorResponse += new OnErrorResponse(HandleErrorResponse);

            // Sets up the optional MVC heartbeat timer and then the XC-mode position heartbeat
            // timer; either may create nothing depending on configuration.
            InitMVCs();
            PositionBankMVCs();
        }

        /// <summary>
        /// 初始化MVC
        /// </summary>
        private void InitMVCs()
        {
            // Without a "SendHeartKeep" config item no heartbeat timer is created at all.
            ConfigItem configItem = _global.SystemConfig.GetItem("SendHeartKeep");
            if (configItem == null) return;
            bool SendHeartKeep = configItem.Value.CastTo<bool>();

            // The "ErrorNo" attribute holds '|'-separated error numbers, e.g. "A|B" gives
            // {"A","B"}; SendMvcHeart logs in again only when a failed probe returns one of them.
            string[] errornos = configItem.GetAttribute("ErrorNo").Split('|');

            if (SendHeartKeep)
            {
                //心跳
                _heartTimer = new System.Timers.Timer(60000)
                {
                    AutoReset = true
                };

                // AutoReset makes the timer fire every 60000 ms (60 seconds); each tick hands the
                // probe to the thread pool so the timer callback itself does not await the network
                // call.
                _heartTimer.Elapsed += (s, e) =>
                {
                    Task.Run(() => SendMvcHeart(errornos));
                };
                _heartTimer.Start();
            }
        }

        /// <summary>
        /// 持仓中断
        /// </summary>
        private void PositionBankMVCs()
        {
            // The position heartbeat only runs when the callback layer reports XC mode; otherwise
            // no second timer exists.
            if (UfxCallback.IsXCMode)
            {
                //持仓中断轮询
                _bizHeartTimer = new System.Timers.Timer(60000)
                {
                    AutoReset = true
                };
                // Flag captured by the timer closure and shared across ticks; it records that the
                // last business heartbeat failed.
                var isBizStop = false;
                _bizHeartTimer.Elapsed += (s, e) =>
                {
                    // The plain security heartbeat is sent on each tick alongside the business
                    // heartbeat, and its result is not checked.
                    Task.Run(SendHeart);
                    Task.Run(async () =>
                    {
                        Reply<BizSecuHeartbeatResponse> reply = await Api.BizSecuHeartbeat(new BizSecuHeartbeatRequest(this));
                        if (reply.HasError)
                        {
                            // Marks the failure and waits for a later tick; no login is attempted
                            // while the heartbeat keeps failing.
                            isBizStop = true;
                            return;
                        }

                        // Login happens only on the first successful heartbeat after a failure,
                        // e.g. tick 1 errors (flag set), tick 2 succeeds (flag cleared, ReLogin
                        // runs), tick 3 succeeds (nothing happens).
                        if (isBizStop == true)
                        {
                            isBizStop = false;
                            //登录
                            await ReLogin();
                        }
                    });
                };
                _bizHeartTimer.Start();
            }
        }

        /// <summary>
        /// 注销
        /// </summary>
        public override async void Logout()
        {
            // Trade data subscriptions are released before the logout request is sent.
            TradeData.UnSubscribe();

            LogoutRequest request = new LogoutRequest(this)
            {
                TerminalVersion = this.ClientVersion
            };

            // A failed logout is only logged; the timers are stopped and the handlers detached
            // regardless.
            Reply<LogoutResponse> reply = await Api.Logout(request);
            if (reply.HasError)
                UcfContext.LogError(reply.ErrorInfo);

            // The timers exist only if InitMVCs or PositionBankMVCs created them, so each is
            // checked for null.
            if (_heartTimer != null)
            {
                _heartTimer.Stop();
            }

            if (_bizHeartTimer != null)
            {
                _bizHeartTimer.Stop();
            }

            // Removes the subscription set up in the constructor or LoadData so this user stops
            // receiving batch callbacks.
            UfxCallback.OnEntrustResponse -= new OnEntrustResponse(HandleEntrustResponse);
            UfxCallback.OnWithdrawResponse -= new OnWithdrawResponse(HandleWithdrawResponse);
            UfxCallback.OnErrorResponse -= new OnErrorResponse(HandleErrorResponse);

        }

        /// <summary>
        /// 重新登录
        /// </summary>
        protected override async Task<Reply> ReLogin()
        {
            // The request is rebuilt from the credentials and client details stored on this user,
            // with a fresh ClientGuid generated for each attempt.
            LoginRequest request = new LoginRequest()
            {
                OpEntrustWay = this.OpEntrustWay,
                OpStation = this.OpStation,
                FundAccount = this.FundAccount,
                Password = this.Password,
                ClientIP = this.ClientIP,
                ClientMAC = this.ClientMAC,
                AssetProp = '7',
                DiskSerial = this.DiskSerial,
                SecurityInfo = this.SecurityInfo,
                ClientVersion = this.ClientVersion,
                ClientGuid = Guid.NewGuid().ToString(),
                ClientInfo = this.ClientInfo,
                ClientMD5 = this.ClientMD5,
                IsEncode = _global.IsEncryPW ? "1" : "2"
            };

            // On failure the user is notified with the error text and fund account, and the stored
            // ClientGuid and UserToken stay unchanged.
            Reply<LoginResponse> reply = await Api.Login(request);

            if (reply.HasError)
                Notification.Error(string.Format("RELOGIN-ERROR:{0},{1}", reply.ErrorInfo, FundAccount));
            else
            {
                // The new GUID is kept only after a successful login, so the user's ClientGuid
                // matches the session the server accepted.
                ClientGuid = request.ClientGuid;
                //重新登录获取userToken
                if (reply.Response.NodeType == (int)NodeType.JZ_UFX || reply.Response.NodeType == (int)NodeType.KCXP)
                {
                    this.UserToken = reply.Response.UserToken;
                }

                // With the "IsSecondLoginFlag" setting on, the token is replaced whatever the node
                // type.
                if (SettingService.Read<bool>("IsSecondLoginFlag"))
                {
                    this.UserToken = reply.Response.UserToken;
                }

                //重新查询用户持仓
                this.Challenge(true);
            }

            // The reply is returned for both success and failure; the heartbeat callers ignore it.
            return reply;
        }

        /// <summary>
        /// 重新查询
        /// </summary>
        protected override async void ReQuery()
        {
            // The four queries run one after another, each awaited before the next starts; their
            // replies are not inspected.
            Reply reply1 = await TradeData.QueryCapitalInfo();
            Reply reply2 = await TradeData.QueryDealInfo();
            Reply reply3 = await TradeData.QueryEntrustInfo();
            Reply reply4 = await TradeData.QueryPositionInfo();
        }

        protected override void ClearBatchModels()
        {
            // Takes the same lock as the batch methods and callback handlers so a clear cannot
            // interleave with a registration or a response update.
            lock (_batchLock)
            {
                BatchEntrustModels.Clear();
                BatchWithdrawModels.Clear();
            }
        }

        #endregion

        #region 现金宝极简

        /// <summary>
        /// Shared by all instances and set once in the static constructor; it supplies the system
        /// configuration and the password-encoding flag.
        /// </summary>
        private static Global _global;
        private System.Timers.Timer _heartTimer;
        private System.Timers.Timer _bizHeartTimer;

        #region Xcube对接

        /// <summary>
        /// 集中交易MVC轮询
        /// </summary>
        private async Task SendMvcHeart(string[] errornos)
        {
            // A margin capital query serves as the session probe; its data is not used, only
            // whether it failed.
            Reply<CapitalQryResponse> reply = await Api.QueryMarginCapital(new CapitalQryRequest(this));
            if (reply.HasError)
            {
                //错误号在配置列表中才需要重新登录
                if (errornos.Contains(reply.ErrorNo.ToString()))
                {
                    await ReLogin();
                }

                UcfContext.LogError(string.Format("集中交易MVC推送轮询异常:{0}", reply.ErrorInfo));
            }
            else
            {
                UcfContext.LogInfo(string.Format("集中交易MVC推送轮询正常,{0}", FundAccount), "集中交易MVC推送轮询");
            }
        }

        #endregion

        #region XC持仓轮询

        /// <summary>
        /// 正常心跳
        /// </summary>
        private async Task SendHeart()
        {
            // The heartbeat result is discarded.
            var res = await Api.SecuHeartbeat(new SecuHeartbeatRequest(this));
        }

        #endregion

        #endregion

        #region "集中四户/融脉"

        /// <summary>
        /// Maps a local request id to the pending result of one batch entrust; entries are added by
        /// BatchEntrust, filled by the callback handlers and removed only by ClearBatchModels.
        /// </summary>
        protected Dictionary<int, BatchRequestModel<EntrustResponse>> BatchEntrustModels;
        protected Dictionary<int, BatchRequestModel<WithdrawResponse>> BatchWithdrawModels;
        /// <summary>
        /// Guards both batch dictionaries, which are touched from the caller's task, callback
        /// threads and ClearBatchModels.
        /// </summary>
        private readonly object _batchLock = new object();

        #region 构造函数

        /// <summary>
        /// Runs once before the first CreUser is created, resolving the global object from the
        /// container and casting it to Global.
        /// </summary>
        static CreUser()
        {
            //获取global对象
            _global = (Global)IoC.Get<IGlobal>();
        }

        public CreUser()
        {
            #region 信用版 方法

            //初始化委托Map
            BatchEntrustModels = new Dictionary<int, BatchRequestModel<EntrustResponse>>();
            BatchWithdrawModels = new Dictionary<int, BatchRequestModel<WithdrawResponse>>();

            //响应通用接口返回
            UfxCallback.OnEntrustResponse += new OnEntrustResponse(HandleEntrustResponse);
            UfxCallback.OnWithdrawResponse += new OnWithdrawResponse(HandleWithdrawResponse);
            UfxCallback.OnErrorResponse += new OnErrorResponse(HandleErrorResponse);

            #endregion
        }

        #endregion

        #region 重写方法

        public ISecuApi Api
        {
            get
            {
                // The underlying TradeApi is exposed through the margin API interface; the getter
                // casts it, so a TradeApi of another type would make the cast throw.
                return (ISecuApi)this.TradeApi;
            }
            set
            {
                this.TradeApi = value;
            }
        }

        #endregion

        #region 批量委托/撤单

        /// <summary>
        /// 批量委托
        /// </summary>
        public async Task<Reply<BatchEntrustResponse>> BatchEntrust(IList<MarginEntrustRequest> requests)
        {
            // Request ids are stored in request order so results can be matched back to
            // requests[i] after the wait.
            List<int> list = new List<int>();
            await Task.Run(() => {
                if (requests.Count > 0)
                {
                    AutoResetEvent handle = new AutoResetEvent(false);
                    // One event is shared by the whole batch; WaitCount starts at the request
                    // count and each callback decrements it, e.g. 3 requests need 3 callbacks
                    // before the handle is set.
                    BatchEvent batchEvent = new BatchEvent() { EventHandle = handle, WaitCount = requests.Count };

                    foreach (var request in requests)
                    {
                        //注册委托
                        var model = new BatchRequestModel<EntrustResponse>() { Event = batchEvent };
                        int requestId = RequestId.New();

                        // The model is registered before the API call is made so a fast callback
                        // always finds its request id.
                        lock (_batchLock) BatchEntrustModels.Add(requestId, model);
                        list.Add(requestId);

                        //异步发起委托
                        Api.MarginEntrustAsync(request, requestId);
                    }

                    //等待异步返回(最多等待30秒)
                    handle.WaitOne(30 * 1000);
                }
            });


            StringBuilder builder = new StringBuilder();
            Reply<BatchEntrustResponse> reply = new Reply<BatchEntrustResponse>();
            // For an empty request list nothing was sent, this loop does not run, and the reply
            // has zero counts and no error.
            for (int i = 0; i < requests.Count; i++)
            {
                try
                {
                    //获取异步返回结果
                    BatchRequestModel<EntrustResponse> batchModel;
                    lock (_batchLock) batchModel = BatchEntrustModels[list[i]];
                    var r = batchModel.Reply;

                    reply.Response.Responses.Add(r.Response);
                    // A request counts as failed if its reply carries an error or no entrust
                    // number came back.
                    if (r.HasError)
                    {
                        reply.Response.FailNum++;
                        builder.AppendLine(string.Format("{0}*{1}下单失败,{2}", requests[i].StockCode, requests[i].EntrustAmount, r.ErrorInfo));
                    }
                    else if (string.IsNullOrEmpty(r.Response.EntrustNo))
                    {
                        reply.Response.FailNum++;
                        builder.AppendLine(string.Format("{0}*{1}下单失败", requests[i].StockCode, requests[i].EntrustAmount));
                    }
                    else
                    {
                        reply.Response.SuccessNum++;
                    }
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                    reply.Response.FailNum++;
                    builder.AppendLine(string.Format("{0}*{1}下单失败", requests[i].StockCode, requests[i].EntrustAmount));
                }
            }

            if (reply.Response.FailNum > 0)
            {
                // The summary is placed before the per-request lines; e.g. 5 requests with 2
                // failures give "批量下单5笔，成功3笔，失败2笔" followed by two failure lines.
                builder.Insert(0, string.Format("批量下单{0}笔，成功{1}笔，失败{2}笔", reply.Response.SuccessNum + reply.Response.FailNum, reply.Response.SuccessNum, reply.Response.FailNum));
                reply.SetError(builder.ToString());
            }

            return reply;
        }

        /// <summary>
        /// 批量撤单
        /// </summary>
        public async Task<Reply<BatchWithdrawResponse>> BatchWithdraw(IList<MarginWithdrawRequest> requests)
        {
            List<int> list = new List<int>();
            await Task.Run(() =>
            {
                if (requests.Count > 0)
                {
                    AutoResetEvent handle = new AutoResetEvent(false);
                    BatchEvent batchEvent = new BatchEvent() { EventHandle = handle, WaitCount = requests.Count };

                    foreach (var request in requests)
                    {
                        MarginEntrustQryResponse entrust;
                        // When the order is known in the trade data, its property, type and
                        // direction are copied onto the withdraw request before sending; unknown
                        // orders are sent as given.
                        if (TradeData.EntrustDictionary.TryGetValue(request.EntrustNo, out entrust))
                        {
                            request.EntrustProp = entrust.EntrustProp;
                            request.EntrustType = entrust.EntrustType;
                            request.EntrustBS = entrust.EntrustBS;
                        }

                        //注册委托
                        var model = new BatchRequestModel<WithdrawResponse>() { Event = batchEvent };
                        int requestId = RequestId.New();

                        lock (_batchLock) BatchWithdrawModels.Add(requestId, model);
                        list.Add(requestId);

                        //异步发起委托
                        Api.MarginWithdrawAsync(request, requestId);
                    }

                    //等待异步返回(最多等待30秒)
                    handle.WaitOne(30 * 1000);
                }
            });


            StringBuilder builder = new StringBuilder();
            Reply<BatchWithdrawResponse> reply = new Reply<BatchWithdrawResponse>();
            for (int i = 0; i < requests.Count; i++)
            {
                try
                {
                    //获取异步返回结果
                    BatchRequestModel<WithdrawResponse> batchModel;
                    lock (_batchLock) batchModel = BatchWithdrawModels[list[i]];
                    var r = batchModel.Reply;

                    reply.Response.Responses.Add(r.Response);
                    if (r.HasError)
                    {
                        reply.Response.FailNum++;
                        builder.AppendLine(string.Format("{0}撤单失败,{1}", GetWithdrawEntrustNo(requests[i].EntrustNo), r.ErrorInfo));
                    }
                    else if (string.IsNullOrEmpty(r.Response.EntrustNo))
                    {
                        // For JZ_UFX and KCXP nodes a withdraw reply without an entrust number
                        // still counts as success; for other node types it is a failure.
                        if(NodeType == NodeType.JZ_UFX || NodeType == NodeType.KCXP)
                        {
                            reply.Response.SuccessNum++;
                        }
                        else
                        {
                            reply.Response.FailNum++;
                            builder.AppendLine(string.Format("{0}撤单失败", GetWithdrawEntrustNo(requests[i].EntrustNo)));
                        }
                    }
                    else
                    {
                        reply.Response.SuccessNum++;
                    }
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                    reply.Response.FailNum++;
                    builder.AppendLine(string.Format("{0}撤单失败", GetWithdrawEntrustNo(requests[i].EntrustNo)));
                }
            }

            if (reply.Response.FailNum > 0)
            {
                // Same summary format as BatchEntrust, using the withdraw wording.
                builder.Insert(0, string.Format("批量撤销{0}笔，成功{1}笔，失败{2}笔", reply.Response.SuccessNum + reply.Response.FailNum, reply.Response.SuccessNum, reply.Response.FailNum));
                reply.SetError(builder.ToString());
            }

            return reply;
        }

        #endregion

        #region 事件

        /// <summary>
        /// 委托应答
        /// </summary>
        /// <param name="response">委托应答数据</param>
        /// <param name="requestId">本地委托/撤单编号</param>
        private void HandleEntrustResponse(EntrustResponse response, int funcid, int requestId)
        {
            // Only callbacks carrying function id 362300 are matched against batch entrusts;
            // anything else is ignored.
            if (funcid != 362300) return;

            //批量委托应答
            lock (_batchLock)
            if (BatchEntrustModels.ContainsKey(requestId))
            {
                var r = BatchEntrustModels[requestId].Reply;
                r.Response.EntrustNo = response.EntrustNo;
                r.Response.EntrustTime = response.EntrustTime;
                r.Response.BatchNo = response.BatchNo;

                var Event = BatchEntrustModels[requestId].Event;
                // Interlocked decrement of the shared counter; the callback that brings it to zero
                // or below wakes the waiting batch.
                if (Interlocked.Decrement(ref Event.WaitCount) <= 0)
                {
                    Event.EventHandle.Set();
                }
            }
        }

        /// <summary>
        /// 撤单应答
        /// </summary>
        /// <param name="response">撤单应答数据</param>
        /// <param name="requestId">本地委托/撤单编号</param>
        private void HandleWithdrawResponse(WithdrawResponse response, int funcid, int requestId)
        {
            // Only function id 362301 is matched against batch withdraws.
            if (funcid != 362301) return;

            //批量委托应答
            lock (_batchLock)
            if (BatchWithdrawModels.ContainsKey(requestId))
            {
                var r = BatchWithdrawModels[requestId].Reply;
                r.Response.EntrustNo = response.EntrustNo;

                var Event = BatchWithdrawModels[requestId].Event;
                if (Interlocked.Decrement(ref Event.WaitCount) <= 0)
                {
                    Event.EventHandle.Set();
                }
            }
        }

        /// <summary>
        /// 异常应答
        /// </summary>
        /// <param name="errorNo">异常号</param>
        /// <param name="errorInfo">异常消息</param>
        /// <param name="funcid">UFX功能号</param>
        /// <param name="requestId">本地请求编号</param>
        private void HandleErrorResponse(int errorNo, string errorInfo, int funcid, int requestId)
        {
            // The lock spans both branches, and the function id picks which dictionary the error
            // belongs to; unknown request ids are ignored.
            lock (_batchLock)
            if (funcid == 362300)
            {
                if (!BatchEntrustModels.ContainsKey(requestId)) return;
                // An error reply still counts toward the batch, so a failing request does not keep
                // BatchEntrust waiting until the 30-second limit.
                BatchEntrustModels[requestId].Reply.SetError(errorNo, errorInfo);

                var Event = BatchEntrustModels[requestId].Event;
                if (Interlocked.Decrement(ref Event.WaitCount) <= 0)
                {
                    Event.EventHandle.Set();
                }
            }
            else if (funcid == 362301)
            {
                if (BatchWithdrawModels.ContainsKey(requestId))
                {
                    // As with entrusts, the error is recorded and the batch counter is
                    // decremented.
                    BatchWithdrawModels[requestId].Reply.SetError(errorNo, errorInfo);

                    var Event = BatchWithdrawModels[requestId].Event;
                    if (Interlocked.Decrement(ref Event.WaitCount) <= 0)
                    {
                        Event.EventHandle.Set();
                    }
                }
            }
        }

        #endregion

        #endregion

        #region YSKU

        /// <summary>
        /// 撤单适配
        /// </summary>
        /// <param name="entrustNo"></param>
        /// <returns></returns>
        private string GetWithdrawEntrustNo(string entrustNo)
        {
            // Keeps the part before the first '&' for messages, e.g. "123&X" gives "123"; a number
            // without '&' is returned whole.
            return entrustNo.Split('&')[0];
        }

        #endregion
    }
}
