/*
 * Represents an option-trading user that loads its trade data, sends periodic heartbeats and
 * submits batches of option entrust requests. BatchEntrust gives each request a fresh id and
 * records a pending model under that id in a shared dictionary before sending. Entrust and error
 * callbacks raised on other threads look up that id, fill in the reply and count down a wait
 * counter shared by the whole batch. When the counter reaches zero, or after 30 seconds,
 * BatchEntrust removes the models and builds a summary. Logout detaches the callbacks and stops
 * the heartbeat.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using TORREBEX.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using Timer = System.Timers.Timer;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public partial class OptionUser : User
    {
        #region Properties
        public IOptionApi Api
        {
            // The getter casts the base TradeApi, so a TradeApi that is not an IOptionApi raises
            // InvalidCastException here.
            get { return (IOptionApi)TradeApi; }
            set { TradeApi = value; }
        }
        public OptionTradeData TradeData
        {
            get;
            private set;
        }
        public OptionApiService OptionApiService
        {
            get;
            private set;
        }
        #endregion

        #region Field
        private Timer timer;
        /// <summary>
        /// Resolved once for the type and shared by every instance; both heartbeats go through its
        /// SecuUser.
        /// </summary>
        static Global global = (Global)IoC.Get<IGlobal>();
        /// <summary>
        /// Maps request id to pending model; every access locks the dictionary itself because
        /// callbacks arrive on other threads.
        /// </summary>
        protected Dictionary<int, BatchRequestModel<OptionEntrustResponse>> BatchEntrustModels;
        #endregion

        /// <summary>
        /// 初始化用户信息
        /// </summary>
        public override void LoadData()
        {
            // The service and trade data must exist before InitData runs, and the heartbeat starts
            // only after both are set up.
            OptionApiService = new OptionApiService(this);
            TradeData = new OptionTradeData(this);
            TradeData.InitData();

            //心跳验证
            HeartBeat();
        }

        /// <summary>
        /// 同步持仓数据
        /// </summary>
        protected override async void ReQuery()
        {
            // Each query is awaited before the next starts, so asset, deals, entrusts and
            // positions refresh in that order.
            await TradeData.QueryAsset();
            await TradeData.QueryDealInfos();
            await TradeData.QueryEntrustInfos();
            await TradeData.QueryPositions();
        }

        /// <summary>
        /// 断开与柜台连接
        /// </summary>
        public override async void Logout()
        {
            // Subscriptions are dropped and the heartbeat timer is stopped even when logout is
            // configured to be skipped. When it is skipped, the method returns early.
            TradeData.UnSubscribe();
            // Removal uses the same delegate instances the constructor attached, so the handlers
            // are actually detached.
            Bribebex.TradeApi.UfxCallback.OnEntrustResponse -= OnEntrust;
            Bribebex.TradeApi.UfxCallback.OnErrorResponse -= OnError;

            if (timer != null)
            {
                timer.Stop();
            }

            if (SettingService.Read<bool>(AppaConfigSettings.SKIP_LOGOUT))
                return;
            var request = new LogoutRequest(this)
            {
                TerminalVersion = this.ClientVersion
            };
            var resp = await Api.Logout(request);
            // A failed logout is only logged; the caller is not told.
            if (resp.HasError)
                UcfContext.LogError(resp.ErrorInfo);
        }

        private void HeartBeat()
        {
            if (UfxCallback.IsXCMode)
            {
                // Created only in XC mode; otherwise timer stays null, which is why Logout checks
                // it. With AutoReset true it fires every 60 seconds.
                timer = new Timer(60 * 1000) { AutoReset = true };
                // Captured by the closure, so it persists across ticks. Example: tick 1 fails and
                // sets it true, tick 2 fails and it stays true, tick 3 succeeds, resets it and
                // calls ReLogin once.
                bool isBizStop = false;
                timer.Elapsed += (a, b) =>
                {
                    // Both heartbeats start on the thread pool on every tick and are not awaited
                    // by the timer handler.
                    Task.Run(BizHeartCheck);
                    Task.Run(async () =>
                    {
                        var secuUser = global.SecuUser;
                        var resp = await secuUser.Api.BizSecuHeartbeat(
                            new BizSecuHeartbeatRequest(this));
                        if (resp.HasError)
                            isBizStop = true;
                        else
                        {
                            //检测bizSecu服务已恢复
                            if (isBizStop)
                            {
                                isBizStop = false;
                                await this.ReLogin();
                            }
                        }
                    });
                };
                timer.Start();
            }
        }

        /// <summary>
        /// 使用SecuServer发送心跳
        /// </summary>
        private async Task BizHeartCheck()
        {
            // The heartbeat response is not inspected.
            var resp = await global.SecuUser.Api.SecuHeartbeat(
                new SecuHeartbeatRequest(this));
        }

        #region 创建互动SOCKOPT连接
        /// <summary>
        /// Kept in fields so Logout can detach the exact delegates attached below.
        /// </summary>
        OnEntrustResponse OnEntrust;
        OnErrorResponse OnError;
        public OptionUser()
        {
            BatchEntrustModels = new Dictionary<int, BatchRequestModel<OptionEntrustResponse>>();
            OnEntrust = (a, b, c) =>
            {
                // The callback events are shared through the static UfxCallback type, so only the
                // two listed request numbers are handled; c is the request id used as the
                // dictionary key.
                if (b != 362400 && b != 338011)//排除PBOXFAST已处理的请求号
                    return;
                lock (BatchEntrustModels)
                {
                    BatchRequestModel<OptionEntrustResponse> model;
                    BatchEntrustModels.TryGetValue(c, out model);
                    // An unknown id, such as a response arriving after BatchEntrust removed its
                    // model, is ignored.
                    if (model != null)
                    {
                        var reply = model.Reply;
                        reply.Response.EntrustNo = a.EntrustNo;
                        reply.Response.EntrustTime = a.EntrustTime;
                        reply.Response.BatchNo = a.BatchNo;
                        var handle = model.Event;
                        //判断条件相等
                        if (Interlocked.Decrement(ref handle.WaitCount) <= 0)
                        {
                            handle.EventHandle.Set();
                        }
                    }
                }
            };
            OnError = (a, b, c, d) =>
            {
                if (c != 362400 && c != 338011)//排除PBOXFAST已处理的请求号
                    return;
                lock (BatchEntrustModels)
                {
                    BatchRequestModel<OptionEntrustResponse> model;
                    BatchEntrustModels.TryGetValue(d, out model);
                    if (model != null)
                    {
                        // An error counts toward completion just like a success, so a batch with
                        // failures still finishes before the timeout.
                        model.Reply.SetError(a, b);
                        var handle = model.Event;
                        //判断条件相等
                        if (Interlocked.Decrement(ref handle.WaitCount) <= 0)
                        {
                            handle.EventHandle.Set();
                        }
                    }
                }
            };
            Bribebex.TradeApi.UfxCallback.OnEntrustResponse += OnEntrust;
            Bribebex.TradeApi.UfxCallback.OnErrorResponse += OnError;
        }
        #endregion

        #region 批量下单
        public async Task<Reply<BatchEntrustResponse>> BatchEntrust(IList<OptionEntrustRequest> requests)
        {
            List<int> list = new List<int>();
            AutoResetEvent handle = null;
            // Registering and blocking run on a thread-pool thread so the caller's thread is not
            // held by WaitOne.
            await Task.Run(() =>
            {
                if (requests.Count > 0)
                {
                    handle = new AutoResetEvent(false);
                    BatchEvent each = new BatchEvent()
                    {
                        EventHandle = handle,
                        WaitCount = requests.Count,
                    };
                    foreach (var request in requests)
                    {
                        var model = new BatchRequestModel<OptionEntrustResponse>()
                        {
                            Event = each,
                        };
                        // Each model is registered before EntrustAsync sends the request, so even
                        // a fast callback finds it. list keeps ids in request order, so list[i]
                        // matches requests[i].
                        int requestId = RequestId.New();
                        list.Add(requestId);
                        lock (BatchEntrustModels)
                            BatchEntrustModels.Add(requestId, model);
                        // Not awaited here; results arrive only through the callbacks above.
                        OptionApiService.EntrustAsync(request, requestId);
                    }
                    // Waits at most 30000 ms. A request with no callback by then keeps its model's
                    // initial reply and is classified by the checks below.
                    handle.WaitOne(30000);
                }
            });
            StringBuilder text = new StringBuilder();
            Reply<BatchEntrustResponse> reply = new Reply<BatchEntrustResponse>();
            // Each model is removed as it is read, so any later callback for it finds nothing and
            // is ignored.
            for (int i = 0; i < requests.Count; i++)
            {
                try
                {
                    BatchRequestModel<OptionEntrustResponse> model;
                    lock (BatchEntrustModels)
                    {
                        model = BatchEntrustModels[list[i]];
                        BatchEntrustModels.Remove(list[i]);
                    }
                    var resp = model.Reply;
                    reply.Response.OptionResponses.Add(resp.Response);
                    if (resp.HasError)
                    {
                        reply.Response.FailNum++;
                        text.AppendLine(string.Format("代码：{0}, 数量：{1}, 原因：{2}", requests[i].OptionCode, requests[i].EntrustAmount, resp.ErrorInfo));
                    }
                    else if (string.IsNullOrEmpty(resp.Response.EntrustNo))
                    {
                        reply.Response.FailNum++;
                        text.AppendLine(string.Format("代码：{0}, 数量：{1}, 原因：委托号为空，无法获取确认信息", requests[i].OptionCode, requests[i].EntrustAmount));
                    }
                    else
                    {
                        reply.Response.SuccessNum++;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, such as an id missing from the dictionary, counts as a
                    // failure with a generic reason.
                    UcfContext.LogException(ex);
                    reply.Response.FailNum++;
                    text.AppendLine(string.Format("代码：{0}, 数量：{1}, 原因：未确定原因，请于成交查询明细委托", requests[i].OptionCode, requests[i].EntrustAmount));
                }
            }
            // handle stays null for an empty request list; the reply then has zero counts and no
            // error.
            if (handle != null)
                handle.Dispose();
            if (reply.Response.FailNum > 0)
            {
                // The header is prepended only when something failed. Example: 3 successes and 2
                // failures give a header of 5 submitted, 3 succeeded and 2 failed.
                text.Insert(0, string.Format("{0}笔委托提交，{1}笔委托成功，{2}笔委托失败。以下是失败内容：\n", reply.Response.SuccessNum + reply.Response.FailNum, reply.Response.SuccessNum, reply.Response.FailNum));
                reply.SetError(text.ToString());
            }
            return reply;
        }
        #endregion
    }
}
