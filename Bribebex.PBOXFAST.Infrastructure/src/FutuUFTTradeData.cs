/*
 * Keeps one futures account's trading data current. InitData starts background loads of contract
 * codes, balance, holdings, orders and fills, then subscribes to pushed order returns and starts a
 * heartbeat watchdog and the refresh timer. Pushed order and fill returns are merged into the
 * shared EntrustInfos and DealInfos collections under EntrustLocker and DealLocker, with list
 * inserts run on the UI thread. Each order change is published as a FutuEntrustUpdateMessage and
 * sets NeedUpdate. The subscription is sent again whenever the T2 channel raises OnRegister or the
 * API's heartbeat time goes stale.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Runtime.CompilerServices;
using System.Threading;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// User.Api must be a FutuUFTApi, because OnRegister, Subscribe and ValidateHeartBeat cast it
    /// directly and the cast throws otherwise.
    /// </summary>
    public class FutuUFTTradeData : FutuTradeData
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FutuUFTTradeData(FutuUser user)
            : base(user)
        {
            // OnRegister is virtual and runs from this constructor, so an override runs before a
            // derived class's own constructor body has set its fields.
            OnRegister();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnRegister()
        {
            ((FutuUFTApi)User.Api).T2.OnRegister += (sender, e) => Subscribe();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InitData()
        {
            // None of these loads is awaited; each starts on the thread pool, so they run
            // concurrently and InitData returns before any of them finishes.
            InitContractCode();

            UpdateMarketTimer();

            UpdateHoldTimer();

            UpdateEntrustTimer();

            UpdateDealTimer();

            HandleReturnCocurrent();

            // This covers the first login; later subscriptions come from the OnRegister handler
            // and the heartbeat check.
            Subscribe();

            ValidateHeartBeat();

            StartRefreshTimer();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Subscribe()
        {
            // The request runs in a task that is not awaited, and its errors are logged inside it,
            // so event handlers and the watchdog can call Subscribe without waiting or handling
            // errors.
            Task.Run(async () =>
            {
                try
                {
                    var req = new FutuSubscribeRequest(User);
                    req.IssueType = 33101;
                    var ret = await ((FutuUFTApi)User.Api).Subscribe(req);
                    if (ret.HasError)
                    {
                        UcfContext.LogError(ret.ErrorInfo);
                        // Every failure is logged, but the user only sees a notification when the
                        // error text lacks the bracketed marker.
                        if (!ret.ErrorInfo.Contains("[图片识别码]"))
                        {
                            Notification.Error($"您已退出程序然后再次登陆，重新订阅订单返回时出现异常:{ret.ErrorInfo}");
                        }
                    }
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                }

            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override async Task QueryContractCode()
        {
            // Codes are fetched only while the cached list is null or empty, so repeat calls after
            // a successful load send no requests.
            if (ContractCodes == null || ContractCodes.Count == 0)
            {
                var req = new FutuQryContractCodeRequest(User);
                var ret = await User.Api.QueryContractCode(req);
                if (ret.HasError)
                {
                    UcfContext.LogError($"合约查询请求发送失败:{ret.ErrorInfo}");
                    return;
                }

                //获取保证金
                var reqMargin = new FutuQryMarginRateRequest(User);
                var retMargin = await User.Api.QueryMarginRate(reqMargin);
                // A failed margin query is logged but does not stop the load; the codes are still
                // stored.
                if (retMargin.HasError)
                {
                    UcfContext.LogError($"合约保证金查询请求发送失败:{retMargin.ErrorInfo}");
                }

                foreach (var code in ret.Result)
                {
                    // Only a margin row with hedge flag '0' and the same contract code is used.
                    // For example, a code with rows for flags '0' and '1' takes its ratios from
                    // the '0' row, and a code with no such row keeps the ratios it came with.
                    var margin = retMargin.Result.FirstOrDefault(m => m.HedgeFlag == '0' && m.ContractCode == code.ContractCode);
                    if (margin != null)
                    {
                        code.LongMarginRatio = margin.LongMarginRatio;
                        code.ShortMarginRatio = margin.ShortMarginRatio;
                    }
                }

                // The list is published only after the margin ratios are copied in, so readers
                // never see codes from this load without them.
                ContractCodes = ret.Result;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override async Task<Reply> QueryHoldInfo()
        {
            var req = new FutuQryHoldRequest(User);
            var ret = await User.Api.QueryHold(req);
            if (ret.HasError == false && ret != null)
            {
                // Holdings are replaced by a new collection rather than merged. The message
                // carries only the fund account, so subscribers must read HoldInfos again.
                HoldInfos = new System.Collections.ObjectModel.ObservableCollection<FutuQryHoldResponse>(ret.Result);

                EventAggregator.GetEvent<PubSubEvent<HoldUpdateMessage>>().Publish(new HoldUpdateMessage
                {
                    FundAccount = User.FundAccount,
                });

            }
            else
            {
                UcfContext.LogError(ret.ErrorInfo, module: "QueryHoldInfo查询持仓");
            }
            // The reply is returned on both paths so callers can check HasError themselves.
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void HandleEntrustReturn(FutuQryEntrustResponse ret)
        {
            FutuQryEntrustResponse entrust;
            //为了容错，此处对委托回报，成交回报进行一层缓存

            lock (EntrustLocker)
            {
                // Orders match on EntrustNo. The first return for an order is inserted at the top
                // of the list, and later returns are merged into the stored object.
                entrust = EntrustInfos.FirstOrDefault(e => e.EntrustNo == ret.EntrustNo);
                if (entrust == null)
                {
                    // The insert is queued to the UI thread, so it can finish after the lock is
                    // released.
                    Execute.OnUIThread(() => EntrustInfos.Insert(0, ret));
                }
                else
                {
                    MergeEntrust(entrust, ret);
                }
            }

            if (entrust == null)
            {
                // For a new order, the message carries the pushed object, which is the same
                // instance being inserted.
                entrust = ret;
            }

            EventAggregator.GetEvent<PubSubEvent<FutuEntrustUpdateMessage>>().Publish(new FutuEntrustUpdateMessage
            {
                EntrustInfo = entrust,
                AssetProp = User.AssetProp
            });

            NeedUpdate = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MergeEntrust(FutuQryEntrustResponse current, FutuQryEntrustResponse update)
        {
            //如果委托编码到最终状态，则不再修改成其它状态
            //5：全部撤单；6：废单；8：全部成交；9：部撤

            if (current.EntrustStatus == '5' || current.EntrustStatus == '6' || current.EntrustStatus == '8' || current.EntrustStatus == '9')
            {
                return;
            }

            //b的状态大小
            //1：已报/待报；
            //2：已报待撤；

            if (current.EntrustStatus <= '2' && update.EntrustStatus < current.EntrustStatus)
            {
                // While the stored status is '2' or lower, a return with a lower status is
                // ignored, so the status cannot move backwards. Stored '2' with update '1' is
                // dropped, but stored '2' with update '7' is applied.
                return;
            }

            current.EntrustStatus = update.EntrustStatus;
            // Only the status and the filled amount are copied; every other field keeps the value
            // from the first return.
            current.BusinessAmount = update.BusinessAmount;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void HandleDealReturn(FutuQryDealResponse ret)
        {
            //为了容错，此处对委托回报，成交回报进行一层缓存

            Execute.OnUIThread(() =>
            {
                // The lock is taken inside the UI-thread callback, so the insert is serialized
                // only when that callback runs.
                lock (DealLocker)
                {
                    DealInfos.Insert(0, ret);
                }
            });

            // The fill is applied to its order right away and does not wait for the queued insert.
            HandleEntrustDealMessage(ret);

            NeedUpdate = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleEntrustDealMessage(FutuQryDealResponse ret)
        {
            FutuQryEntrustResponse entrust;

            lock (EntrustLocker)
            {
                // The order is looked up and the fill applied under the lock, to the same object
                // that is held in EntrustInfos.
                entrust = EntrustInfos.FirstOrDefault(e => e.EntrustNo == ret.EntrustNo);
                if (entrust != null)
                {
                    // Fills add up and are capped at the order amount. For an order of 10 with 4
                    // filled, a fill of 8 gives 12, so 10 is stored with status '8'. A fill of 3
                    // instead gives 7, stored with status '7'.
                    int amount = entrust.BusinessAmount + ret.BusinessAmount;
                    if (amount >= entrust.EntrustAmount)
                    {
                        entrust.BusinessAmount = entrust.EntrustAmount;
                        entrust.EntrustStatus = '8';
                    }
                    else
                    {
                        entrust.BusinessAmount = amount;
                        entrust.EntrustStatus = '7';
                    }
                }
            }

            // No message is published for a fill whose order is not in EntrustInfos.
            if (entrust != null)
            {
                EventAggregator.GetEvent<PubSubEvent<FutuEntrustUpdateMessage>>().Publish(new FutuEntrustUpdateMessage
                {
                    EntrustInfo = entrust,
                    AssetProp = User.AssetProp
                });
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void InitContractCode()
        {
            Task.Run(async () =>
            {
                try
                {
                    await QueryContractCode();
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                }
                finally
                {
                    // ContractInitialized is set in finally, so it becomes true even when the
                    // query fails or throws; it marks the attempt as finished, not as successful.
                    ContractInitialized = true;
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateEntrustTimer()
        {
            // Like the other three Update…Timer methods, this runs its query once in the
            // background and does not wait for it.
            Task.Run(async () =>
            {
                await QueryEntrustInfo();
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateHoldTimer()
        {
            Task.Run(async () =>
            {
                await QueryHoldInfo();
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateDealTimer()
        {
            Task.Run(async () =>
            {
                await QueryDealInfo();
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateMarketTimer()
        {
            Task.Run(async () =>
            {
                await QueryBalanceInfo();
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ValidateHeartBeat()
        {
            // The API is captured once, and the watchdog keeps checking that instance.
            var api = (FutuUFTApi)User.Api;
            Task.Run(() =>
            {
                while (true)
                {
                    //30s判断
                    Thread.Sleep(30000);

                    // Each cycle sleeps 30 seconds, then sends the subscription again if the last
                    // heartbeat is more than 30 seconds old. This repeats every cycle for as long
                    // as the heartbeat stays stale.
                    if (DateTime.Now > api.HeartbeatTime.AddSeconds(30))
                    { 
                        Subscribe();
                    }
                }
            });
        }
    }
}
