/*
 * Connects AlgoBarService to server push messages and keeps its scheme, user and deal state in
 * step when the selected scheme changes. SubscribeSchemeNotifications attaches
 * OnSubscriberPublished to a pooled subscriber for the user. It then subscribes that subscriber to
 * a set of configured topics, each filtered by fund account and asset property, and every message
 * it receives is added to DataTableToCSVQueue. OnDealNotify turns an unpacked deal message into a
 * record and inserts it at the top of SchemeDealInfos under lockAlgoDealInfos, skipping
 * duplicates. LoadSchemeUser either clears the collections or picks the scheme's user and API, and
 * RestoreSchemeInsInfo chooses the current detail row. OnSchemeOrderReply and OnSchemeOrderError
 * together complete a batched request by counting down a shared wait count.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.WPF.Core;
using System.Windows;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using Bribebex.TradeApi;
using System.Timers;
using Bribebex.PBOXFAST.Infrastructure;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Bribebex.PTrade.Core;
using static Bribebex.TradeApi.PTradeApi;

namespace Bribebex.PTrade.Stock.Advance
{
    public partial class AlgoBarService : BindableBase
    {
        /// <summary>
        /// Creates a repeating System.Timers.Timer whose interval, in milliseconds, is
        /// DataTableToCsvInterval. With AutoReset true, Elapsed fires once per interval until the
        /// timer is stopped. No SynchronizingObject is set, so OnRefreshTimerElapsed runs on a
        /// thread-pool thread rather than the UI thread.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void StartTimer()
        {
            this.DataTableToCsvTimer = new System.Timers.Timer(this.DataTableToCsvInterval)
            {
                AutoReset = true
            };
            // The handler is attached before Start so that the first tick cannot arrive with no
            // handler.
            this.DataTableToCsvTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnRefreshTimerElapsed);
            this.DataTableToCsvTimer.Start();
        }

        /// <summary>
        /// Sets IsH5Mode only when the static flag NDhtbewkUh is true and GroupId is 201. It never
        /// sets it back to false. For example, with the flag true and GroupId 200, the method
        /// returns early and IsH5Mode keeps whatever value it already had.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitH5Mode()
        {
            if (! AlgoBarService.NDhtbewkUh || this.GroupId != 201)
            {
                return;
            }
            this.IsH5Mode = true;
        }


        //订阅服务器推送的通知
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SubscribeSchemeNotifications(IUser CurrUser1)
        {
            // The outer try catches failures that happen before any topic is subscribed, such as
            // an InvalidCastException at the cast below or an error from the pool. In that case no
            // topic is subscribed and only the general error is shown.
            try
            {
                // The concrete User type is needed for the subscriber pool lookup and for
                // AssetProp, which the filters use.
                Bribebex.PBOXFAST.Infrastructure.User user1 = (Bribebex.PBOXFAST.Infrastructure.User)CurrUser1;
                
                // The publish handler is attached before any Subscribe call, so messages that
                // arrive right after a subscription succeeds already have somewhere to go.
                var temp = Bribebex.PBOXFAST.Infrastructure.MC2SubscriberPool.Instance.GetMC2Subscriber(user1);
                temp.OnPublished += this.OnSubscriberPublished;
                // 成交回报发布主题
                string topicName = SettingService.Read<string>("GGJYNotifyDealTopic");
                // Each topic has its own try, so one failed subscription is logged and reported
                // without stopping the topics after it.
                try
                {
                    MC2SubscribeParameter parameter2 = new MC2SubscribeParameter
                    {
                        TopicName = topicName
                    };
                    // These two filters limit pushes to this fund account and asset property.
                    // AssetProp is turned into a one-character string, so '7' becomes "7".
                    parameter2.SetFilter("InvestorAccount", CurrUser1.FundAccount);
                    parameter2.SetFilter("AssetProp", user1.AssetProp.ToString());
                    temp.Subscribe(parameter2, 10000);
                }
                catch (System.Exception exception)
                {
                    UcfContext.LogException(exception);
                    Notification.Error(string.Format("订阅议价交易成交通知失败,{0}", exception.Message));
                }

                // 委托拒绝回报发布主题
                topicName = SettingService.Read<string>("GGJYNotifyEntrustAbortTopic");
                try
                {
                    MC2SubscribeParameter parameter3 = new MC2SubscribeParameter
                    {
                        TopicName = topicName
                    };
                    parameter3.SetFilter("InvestorAccount", CurrUser1.FundAccount);
                    parameter3.SetFilter("AssetProp", user1.AssetProp.ToString());
                    temp.Subscribe(parameter3, 10000);
                }
                catch (System.Exception exception)
                {
                    UcfContext.LogException(exception);
                    Notification.Error(string.Format("订阅委托拒绝回报通知失败,{0}", exception.Message));
                }

                // 交易撤单回报发布主题
                topicName = SettingService.Read<string>("GGJYNotifyRepealTopic");
                try
                {
                    MC2SubscribeParameter parameter4 = new MC2SubscribeParameter
                    {
                        TopicName = topicName
                    };
                    parameter4.SetFilter("InvestorAccount", CurrUser1.FundAccount);
                    parameter4.SetFilter("AssetProp", user1.AssetProp.ToString());
                    temp.Subscribe(parameter4, 10000);
                }
                catch (System.Exception exception)
                {
                    UcfContext.LogException(exception);
                    Notification.Error(string.Format("订阅交易撤单回转报通知失败,{0}", exception.Message));
                }

                // 交易确报推送主题
                topicName = SettingService.Read<string>("GGJYNotifyLatestTopic");
                try
                {
                    MC2SubscribeParameter parameter5 = new MC2SubscribeParameter
                    {
                        TopicName = topicName
                    };
                    parameter5.SetFilter("InvestorAccount", CurrUser1.FundAccount);
                    parameter5.SetFilter("AssetProp", user1.AssetProp.ToString());
                    temp.Subscribe(parameter5, 10000);
                }
                catch (System.Exception exception)
                {
                    UcfContext.LogException(exception);
                    Notification.Error(string.Format("订阅交易确报推送通知失败,{0}", exception.Message));
                }

                // 转让成交推送主题
                topicName = SettingService.Read<string>("GGJYNotifyTransferDealTopic");
                try
                {
                    MC2SubscribeParameter parameter6 = new MC2SubscribeParameter
                    {
                        TopicName = topicName
                    };
                    parameter6.SetFilter("InvestorAccount", CurrUser1.FundAccount);
                    parameter6.SetFilter("AssetProp", user1.AssetProp.ToString());
                    temp.Subscribe(parameter6, 10000);
                }
                catch (System.Exception exception)
                {
                    UcfContext.LogException(exception);
                    Notification.Error(string.Format("订阅转让成交推送通知失败,{0}", exception.Message));
                }
                // 转让持仓变化通知
                topicName = SettingService.Read<string>("GGJYNotifyTransferPositionTopic");
                try
                {
                    MC2SubscribeParameter parameter7 = new MC2SubscribeParameter
                    {
                        TopicName = topicName
                    };
                    parameter7.SetFilter("InvestorAccount", CurrUser1.FundAccount);
                    parameter7.SetFilter("AssetProp", user1.AssetProp.ToString());
                    temp.Subscribe(parameter7, 10000);
                }
                catch (System.Exception exception)
                {
                    UcfContext.LogException(exception);
                    Notification.Error(string.Format("订阅转让持仓通知失败,{0}", exception.Message));
                }

                // 强制止盈通知
                topicName = SettingService.Read<string>("GGJYNotifyStopProfitTopic");
                try
                {
                    MC2SubscribeParameter parameter8 = new MC2SubscribeParameter
                    {
                        TopicName = topicName
                    };
                    parameter8.SetFilter("InvestorAccount", CurrUser1.FundAccount);
                    parameter8.SetFilter("AssetProp", user1.AssetProp.ToString());
                    temp.Subscribe(parameter8, 10000);
                }
                catch (System.Exception exception)
                {
                    UcfContext.LogException(exception);
                    Notification.Error(string.Format("订阅强制止盈通知失败,{0}", exception.Message));
                }

                // 强制止损通知
                topicName = SettingService.Read<string>("GGJYNotifyStopLossTopic");
                try
                {
                    MC2SubscribeParameter parameter9 = new MC2SubscribeParameter
                    {
                        TopicName = topicName
                    };
                    parameter9.SetFilter("InvestorAccount", CurrUser1.FundAccount);
                    parameter9.SetFilter("AssetProp", user1.AssetProp.ToString());
                    temp.Subscribe(parameter9, 10000);
                }
                catch (System.Exception exception)
                {
                    UcfContext.LogException(exception);
                    Notification.Error(string.Format("订阅强制止损通知失败,{0}", exception.Message));
                }

                // 开盘信号
                topicName = SettingService.Read<string>("GGJYNotifyOpeningTopic");
                try
                {
                    MC2SubscribeParameter parameter10 = new MC2SubscribeParameter
                    {
                        TopicName = topicName
                    };
                    parameter10.SetFilter("InvestorAccount", CurrUser1.FundAccount);
                    parameter10.SetFilter("AssetProp", user1.AssetProp.ToString());
                    temp.Subscribe(parameter10, 10000);
                }
                catch (System.Exception exception)
                {
                    UcfContext.LogException(exception);
                    Notification.Error(string.Format("订阅开盘信号通知失败,{0}", exception.Message));
                }

                // 方案管理-方案策略请求
                topicName = SettingService.Read<string>("schemeWorkGroupTopic");
                try
                {
                    MC2SubscribeParameter parameter11 = new MC2SubscribeParameter
                    {
                        TopicName = topicName
                    };
                    parameter11.SetFilter("InvestorAccount", CurrUser1.FundAccount);
                    parameter11.SetFilter("AssetProp", user1.AssetProp.ToString());
                    temp.Subscribe(parameter11, 10000);
                }
                catch (System.Exception exception)
                {
                    UcfContext.LogException(exception);
                    Notification.Error(string.Format("订阅方案管理-方案策略请求通知失败,{0}", exception.Message));
                }

                // 方案转发信号
                topicName = SettingService.Read<string>("schemeOrderNotifyTopic");
                try
                {
                    MC2SubscribeParameter parameter12 = new MC2SubscribeParameter
                    {
                        TopicName = topicName
                    };
                    parameter12.SetFilter("InvestorAccount", CurrUser1.FundAccount);
                    parameter12.SetFilter("AssetProp", user1.AssetProp.ToString());
                    temp.Subscribe(parameter12, 10000);
                }
                catch (System.Exception exception)
                {
                    UcfContext.LogException(exception);
                    Notification.Error(string.Format("订阅方案转发信号通知失败,{0}", exception.Message));
                }
            }
            catch (System.Exception exception)
            {
                // This message is shown only when the shared setup fails. Per-topic failures are
                // reported by the inner catches.
                UcfContext.LogException(exception);
                Notification.Error(string.Format("订阅方案交易通知发生异常,{0}", exception.Message));
            }
        }

        //队列处理
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void StartQueueProcessing()
        {
            // HandlerDataPush runs on a thread-pool task. The returned task is not kept, so this
            // method returns at once and no caller can wait for the task or see its exceptions.
            Task.Run(() => { this.HandlerDataPush(); });
        }

        /// <summary>
        /// 收到成交回报
        /// </summary>
        /// <param name="unPacker"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnDealNotify(IT2UnPacker unPacker)
        {
            // Fields read without a default, such as DealDate and DealNo, depend on how the
            // unpacker handles a missing field. Fields read with "" or 0 fall back to those
            // values.
            QueryAlgoDealResponse response = new QueryAlgoDealResponse();
            response.DealDate = unPacker.GetInt("DealDate");
            response.DealTime = unPacker.GetInt("DealTime");
            response.DealNo = unPacker.GetStr("DealNo");
            response.EntrustNo = unPacker.GetStr("EntrustNo", "");
            response.EntrustNoS = unPacker.GetStr("EntrustNoS", "");
            response.MarketNo = unPacker.GetStr("MarketNo");
            response.StockCode = unPacker.GetStr("StockCode");
            response.StockName = unPacker.GetStr("StockName", "");
            response.EntrustDirection = unPacker.GetStr("EntrustDirection");
            response.DealAmount = unPacker.GetDouble("DealAmount");
            response.DealBalance = unPacker.GetDouble("DealBalance");
            response.DealPrice = unPacker.GetDouble("DealPrice");
            response.TotalFee = unPacker.GetDouble("TotalFee");
            response.SchemeCode = unPacker.GetInt64("SchemeCode");
            // EntrustNoS gets the market number appended. See FormatEntrustNoS for the exact form.
            response.EntrustNoS = FormatEntrustNoS(response.EntrustNoS, response.MarketNo);

            response.StrategyId = unPacker.GetInt("StrategyId", 0);
            response.StrategyName = unPacker.GetStr("StrategyName", "");
            if(string.IsNullOrEmpty(response.EntrustNoS)) response.EntrustNoS = unPacker.GetStr("EntrustNoS", "");
            // Missing names are filled from the currently selected scheme detail and scheme. If
            // nothing is selected, the null-conditional leaves the name null.
            if (string.IsNullOrEmpty(response.StockName)) response.StockName = CurrSchemeInsInfo?.StockName;
            if (string.IsNullOrEmpty(response.StrategyName)) response.StrategyName = CurrSchemeInfo?.StrategyName;

            // Any StrategyId below 1, including the default 0 when the field is absent, is
            // replaced by the selected detail's id. It is left as it is when no detail is
            // selected.
            if (response.StrategyId < 1 && CurrSchemeInsInfo != null) response.StrategyId = CurrSchemeInsInfo.StrategyId;

            // This is the same lock LoadSchemeUser holds while it replaces SchemeDealInfos, so the
            // insert never works on a collection that is being swapped out.
            lock (lockAlgoDealInfos)
            {
                // DealNo plus MarketNo identifies a deal, so a repeated push of the same deal is
                // ignored. New deals go to index 0, keeping the list newest first. The check is a
                // linear scan of the whole list.
                if (SchemeDealInfos.FirstOrDefault(e => e.DealNo == response.DealNo && e.MarketNo == response.MarketNo) == null)
                {
                    SchemeDealInfos.Insert(0, response);
                }
            }
        }

        /// <summary>
        /// Joins the two values with an underscore. For example, "1234" and "1" give "1234_1", and
        /// an empty entrust number with market "1" gives "_1".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string FormatEntrustNoS(string entrustNoS, string marketNo)
        {
            return string.Format("{0}_{1}", entrustNoS, marketNo);
        }

        //消息队列通知
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSubscriberPublished(int sid, byte[] data, TORREBEX.Communication.SubscribeRecvData recvdata)
        {
            DataTableToCSVQueue.Add(Tuple.Create(sid, data, recvdata.TopicName));
            // Each message's topic name is written to the log, one entry per push.
            LogHelper.LogInfo(recvdata.TopicName);
        }

        /// <summary>
        /// With no scheme selected, this method replaces the detail, entrust and deal collections
        /// with empty ones and returns without querying. Entrust and deal are replaced under the
        /// same locks their writers use.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LoadSchemeUser()
        {
            try
            {
                if (CurrSchemeInfo == null)
                {
                    SchemeDetailInfos = new ObservableCollection<QuerySchemeInsInfoResponse>();
                    lock (lockAlgoEntrustInfos)
                    {
                        SchemeEntrustInfos = new ObservableCollection<QueryAlgoEntrustResponse>();
                    }

                    lock (lockAlgoDealInfos)
                    {
                        SchemeDealInfos = new ObservableCollection<QueryAlgoDealResponse>();
                    }
                    return;
                }

                // Only the SuperStyle group switches the account for each scheme. For every other
                // group, CurrUser and CurrApi stay as they are.
                if (GroupId == (int)LeafGroup.SuperStyle)
                {
                    // An asset property of '7' selects the credit account type, and any other
                    // value selects the securities type. If no matching user is found, both the user
                    // and the API are cleared rather than left pointing at the previous scheme's
                    // account.
                    User SchemeUser = MultiAccountService.GetUser((CurrSchemeInfo.AssetProp == '7') ? UserType.Credit : UserType.Secu, CurrSchemeInfo.FundAccount);
                    if (SchemeUser != null)
                    {
                        this.CurrUser = SchemeUser;
                        // GetTradeApi chooses the API from the found user's own AssetProp, not
                        // from the scheme's.
                        CurrApi = GetTradeApi(SchemeUser);
                    }
                    else
                    {
                        CurrUser = null;
                        CurrApi = null;
                    }
                }
               

                // 转到子线程执行查询操作，避免阻塞当钱线程的时候，导致方案切换失效的情况
                Task.Run(() => VIothxMisC());
            }
            catch (System.Exception exception)
            {
                // Exceptions from choosing the user are only logged. No notification is shown, and
                // errors inside the started task are not caught here.
                UcfContext.LogException(exception);
            }
        }

        /// <summary>
        /// Starts two queries as independent thread-pool tasks and does not wait for either. They
        /// can finish in any order. The catch only covers failures to start the tasks, because
        /// exceptions thrown inside a Task.Run delegate stay in the task.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void QuerySchemeInfos()
        {
            try
            {
                Task.Run(() => this.CurrUserQueryAlgoEnityAsync());//获取方案策略信息
                Task.Run(() => this.CurrUserQueryAlgoScheduleOfTodayAsync());//获取方案策略订阅接口，当前使用查询方式，后续升级由服务端发出广播
            }
            catch (Exception exception)
            {
                UcfContext.LogException(exception);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RestoreSchemeInsInfo()
        {
            // Both properties are read once so that the checks below all use the same pair of
            // values.
            var old = OldSchemeInsInfo;
            var data = SchemeDetailInfos;
            if (old != null)
            {
                // The previous selection is kept only if it still appears in the new details and
                // its scheme code matches the current scheme. Otherwise the first detail becomes
                // the current one.
                var oldSchemeInsInfo10 = data.FirstOrDefault(a => a.SchemeCode == old.SchemeCode);
                // Worked example: the old selection has code 5, the new details contain 5, and the
                // current scheme code is 5, so that row is kept. If the current scheme code is 6,
                // or CurrSchemeInfo is null so the comparison is false, the first row is chosen
                // instead. If the details are empty, CurrSchemeInsInfo becomes null.
                if (oldSchemeInsInfo10 != null && oldSchemeInsInfo10.SchemeCode == CurrSchemeInfo?.SchemeCode)
                {
                    // 最近选择的策略没有变化
                    this.CurrSchemeInsInfo = oldSchemeInsInfo10;
                    return;
                }
                this.CurrSchemeInsInfo = data.FirstOrDefault();
            }
            else
            {
                this.CurrSchemeInsInfo = data.FirstOrDefault();
            }
        }

        /// <summary>
        /// An AssetProp of '7' is cast to CreUser and any other value to SecuUser. If the object is
        /// not of the expected type, the cast throws InvalidCastException, which in LoadSchemeUser
        /// reaches its catch.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Bribebex.TradeApi.ISecuApi GetTradeApi(Bribebex.TradeApi.IUser SchemeUser)
        {
            return (SchemeUser.AssetProp == '7') ? ((Bribebex.PBOXFAST.Infrastructure.CreUser) SchemeUser).Api : ((Bribebex.PBOXFAST.Infrastructure.SecuUser) SchemeUser).Api;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSchemeOrderReply(Bribebex.TradeApi.SchemeOrderResponse response, int messageId, int batchId)
        {
            // Only replies carrying this message id are handled. All others are ignored.
            if (messageId == 5180999)
            {
                Bribebex.PBOXFAST.Infrastructure.BatchRequestModel<Bribebex.TradeApi.SchemeOrderResponse> model;
                // An unknown batchId leaves model null, so the reply is dropped without error.
                this.BatchEntrustModels.TryGetValue(batchId, out model);
                if (model != null)
                {
                    // The scheme code is copied into the pending batch reply before the count is
                    // lowered. This way the waiter sees the code once the event is set.
                    model.Reply.Response.SchemeCode = response.SchemeCode;
                    Bribebex.PBOXFAST.Infrastructure.BatchEvent batchEvent = model.Event;
                    // WaitCount is decremented atomically because replies and errors for one batch
                    // can arrive on different threads. For example, with WaitCount 3, the third
                    // reply or error brings it to 0 and sets the event. Because the test is <= 0,
                    // any later reply sets the event again.
                    if (System.Threading.Interlocked.Decrement(ref batchEvent.WaitCount) <= 0)
                    {
                        batchEvent.EventHandle.Set();
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSchemeOrderError(int errorCode, string errorInfo, int messageId, int batchId)
        {
            if (messageId == 5180999)
            {
                Bribebex.PBOXFAST.Infrastructure.BatchRequestModel<Bribebex.TradeApi.SchemeOrderResponse> model;
                this.BatchEntrustModels.TryGetValue(batchId, out model);
                if (model != null)
                {
                    // The error code and text are stored on the batch reply so the waiter can
                    // inspect them after it wakes.
                    model.Reply.SetError(errorCode, errorInfo);
                    Bribebex.PBOXFAST.Infrastructure.BatchEvent batchEvent = model.Event;
                    if (System.Threading.Interlocked.Decrement(ref batchEvent.WaitCount) <= 0)
                    {
                        batchEvent.EventHandle.Set();
                    }
                }
            }
        }
    }
}
