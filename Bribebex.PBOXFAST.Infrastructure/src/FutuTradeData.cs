/*
 * Keeps one futures account's balances, positions, orders and fills in step with the trading API,
 * for display and for other modules. Once InitData is called, a background task loads the shared
 * contract list, then balances, positions, orders, fills and the settlement-confirm check, and
 * then starts periodic refreshes. Live order and fill returns from the API are logged and queued,
 * and one consumer task per queue applies them to EntrustInfos and DealInfos. Fill prices on
 * orders are recomputed from DealInfos. EntrustLocker is always taken before DealLocker wherever
 * both are held, and every change is announced through the event aggregator.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure.Converters;
using Bribebex.TradeApi;
using Newtonsoft.Json;
using System.Windows;
using Bribebex.WPF.Core;
using TORREBEX.WPF.Core;
using System.Windows.Threading;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 期货交易数据
    /// </summary>
    public class FutuTradeData : TradeData
    {
        private readonly object _queryLocker= new object();

        private List<FutuQryDealResponse> _qryDealResponses = new List<FutuQryDealResponse>();

        /// <summary>
        /// 委托回报队列
        /// </summary>
        protected readonly BlockingCollection<FutuQryEntrustResponse> entrustReturns=new BlockingCollection<FutuQryEntrustResponse>();
        /// <summary>
        /// 成交回报队列
        /// </summary>
        protected readonly BlockingCollection<FutuQryDealResponse> dealReturns=new BlockingCollection<FutuQryDealResponse>();

        /// <summary>
        /// 委托回报字典
        /// <para>Key 为EntrustNo</para>
        /// </summary>
        public ConcurrentDictionary<string, FutuQryEntrustResponse> EntrustDictionary { get; private set; }

        /// <summary>
        /// 合约信息
        /// </summary>
        public static List<FutuQryContractCodeResponse> ContractCodes { get; set; }

        /// <summary>
        /// 交易用户
        /// </summary>
        protected FutuUser User { get; set; }

        /// <summary>
        /// 资金信息
        /// </summary>
        public ObservableCollection<FutuQryBalanceResponse> BalanceInfos
        {
            // Backed by the base class's property store, so assigning a new collection raises
            // change notification for bound views; the same pattern applies to the other
            // collection properties below.
            get { return GetValue(() => BalanceInfos); }
            set { SetValue(() => BalanceInfos, value); }
        }

        /// <summary>
        /// 持仓信息
        /// </summary>
        public ObservableCollection<FutuQryHoldResponse> HoldInfos
        {
            get { return GetValue(() => HoldInfos); }
            set { SetValue(() => HoldInfos, value); }
        }

        /// <summary>
        /// 委托信息
        /// </summary>
        public ObservableCollection<FutuQryEntrustResponse> EntrustInfos
        {
            get { return GetValue(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }

        /// <summary>
        /// 成交信息
        /// </summary>
        public ObservableCollection<FutuQryDealResponse> DealInfos
        {
            get { return GetValue(() => DealInfos); }
            set { SetValue(() => DealInfos, value); }
        }

        /// <summary>
        /// 是否已获取过合约品种
        /// </summary>
        public bool ContractInitialized
        {
            // Set in a finally block after the first contract query, so it turns true even when
            // that query failed or returned nothing.
            get { return GetValue(() => ContractInitialized); }
            set { SetValue(() => ContractInitialized, value); }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public FutuTradeData()
        {
            // Only OnEntrustResponse fills this dictionary, keyed by EntrustNo.
            EntrustDictionary = new ConcurrentDictionary<string, FutuQryEntrustResponse>();
            // ContractCodes is static and shared by all accounts, so it is only created when no
            // instance has set it yet.
            if (ContractCodes == null) ContractCodes = new List<FutuQryContractCodeResponse>();
            // The collections start empty so return handlers and lookups can run before the first
            // queries have replaced them.
            BalanceInfos = new ObservableCollection<FutuQryBalanceResponse>();
            HoldInfos = new ObservableCollection<FutuQryHoldResponse>();
            EntrustInfos = new ObservableCollection<FutuQryEntrustResponse>();
            DealInfos = new ObservableCollection<FutuQryDealResponse>();
        }

        /// <summary>
        /// 初始化交易数据
        /// </summary>
        /// <param name="user">交易用户配置</param>
        public FutuTradeData(FutuUser user)
            : this()
        {
            this.User = user;

            // The UfxCallback event also delivers responses for other fund accounts, which is why
            // OnEntrustResponse first filters on FundAccount.
            UfxCallback.OnEntrustResponse += OnEntrustResponse;
            this.User.Api.EntrustReturn += EntrustReturn;
            this.User.Api.DealReturn += DealReturn;
            this.User.Api.EntrustErrorReturn += EntrustErrorReturn;
        }

        /// <summary>
        /// 请求确认系统发单
        /// <para>已接入系统发单请求确认</para>
        /// </summary>
        /// <param name="response"></param>
        /// <param name="functionNo"></param>
        /// <param name="requestId"></param>
        private void OnEntrustResponse(EntrustResponse response, int functionNo, int requestId)
        {
            // Responses for any other fund account are ignored.
            if (response.FundAccount != this.User.FundAccount) return;

            // Only this function number is turned into a pending order; other function numbers do
            // nothing.
            if (functionNo == 362450)
            {
                // Builds a locally tracked order with status '0' and zero filled amount, stamped
                // with the local time, until the exchange return arrives.
                var entrust = new FutuQryEntrustResponse()
                {
                    HSFlag = true,
                    ExchangeType = response.ExchangeType,
                    ContractCode = response.StockCode,
                    EntrustNo = response.EntrustNo,
                    HedgeType = response.HedgeType,
                    EntrustBS = response.EntrustBS,
                    FuturesDirection = response.EntrustOC,
                    EntrustAmount = response.EntrustAmount,
                    EntrustPrice = response.EntrustPrice,
                    EntrustStatus = '0',
                    BusinessAmount = 0,
                    EntrustTime = DateTime.Now.ToString("yyyyMMdd HH:mm:ss.fffffff"),
                    OrderRef = response.OrderRef,
                    RequestId=requestId
                };
                // InitDate is not set in the initializer above, so it falls back to the user's
                // trading date, or to today's date as a yyyyMMdd integer when the user has none.
                if (entrust.InitDate == 0)
                {
                    entrust.InitDate = this.User.InitDate == 0 ? Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd")) : this.User.InitDate;
                }

                //note: response为已发送，entrust为待返回委托
                bool isExist = false;
                // A new EntrustNo adds this object. A known one keeps the existing object and only
                // copies RequestId onto it, so the returned entrust is always the stored instance.
                entrust = EntrustDictionary.AddOrUpdate(entrust.EntrustNo, entrust, (key, oldValue) =>
                {
                    oldValue.RequestId = entrust.RequestId;
                    isExist = true;
                    return oldValue;
                });

                EventAggregator.GetEvent<PubSubEvent<FutuEntrustUpdateMessage>>().Publish(new FutuEntrustUpdateMessage() { EntrustInfo = entrust,AssetProp=this.User.AssetProp });

                // A refresh is flagged only for a first-seen order number, not for a repeat
                // response.
                if (!isExist) NeedUpdate = true;
            }
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public override void InitData()
        {
            // Starts the background load task and returns at once; the return consumers and the
            // subscription below begin without waiting for that load.
            InitContractCode();
            // Queued returns are only processed after this starts the consumer tasks; until then
            // EntrustReturn and DealReturn only enqueue.
            HandleReturnCocurrent();
            SubscribeMessage();
        }

        /// <summary>
        /// 自动更新持仓保证金、委托买卖价、现价、未成交买卖价、买卖价波幅、现价波幅、买入卖出冻结金额,可用资金
        /// </summary>
        protected override async Task Update()
        {
            // Balance is refreshed before positions, and the timing message goes out only after
            // both awaits have finished.
            await QueryBalanceInfo();
            await QueryHoldInfo();
            EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>().Publish(new TimingUpdateMessage() { FundAccount = User.FundAccount });
        }


        public virtual async Task<Reply> QueryBalanceInfo()
        {
            var req = new FutuQryBalanceRequest(User);
            var rsp = await User.Api.QueryBalance(req);
            // On success the collection is replaced, not edited in place, so bound views get a new
            // instance and a BalanceUpdateMessage follows.
            if (!rsp.HasError && rsp != null)
            {
                BalanceInfos = new ObservableCollection<FutuQryBalanceResponse>(rsp.Result);
                EventAggregator.GetEvent<PubSubEvent<BalanceUpdateMessage>>().Publish(new BalanceUpdateMessage() { FundAccount = User.FundAccount });
            }
            else UcfContext.LogError(rsp.ErrorInfo, "查询资金错误");
            return rsp;
        }

        public virtual async Task<Reply> QueryHoldInfo()
        {
            var req = new FutuQryHoldRequest(User);
            var rsp = await User.Api.QueryHold(req);
            if (!rsp.HasError && rsp != null)
            {
                // Rows with the same contract, direction and hedge type are merged by summing
                // every amount and money field. OpenPrice and PositionPrice are also summed here
                // and turned back into per-unit prices below.
                var holds = rsp.Result.GroupBy(h => new { h.ContractCode, h.EntrustBS, h.HedgeType })
                                .Select(g => new FutuQryHoldResponse()
                                {
                                    ContractCode = g.Key.ContractCode,
                                    EntrustBS = g.Key.EntrustBS,
                                    HedgeType = g.Key.HedgeType,
                                    HoldAmount = g.Sum(i => i.HoldAmount),
                                    TodayHoldAmount = g.Sum(i => i.TodayHoldAmount),
                                    OldHoldAmount = g.Sum(i => i.OldHoldAmount),
                                    EnableAmount = g.Sum(i => i.EnableAmount),
                                    TodayEnableAmount = g.Sum(i => i.TodayEnableAmount),
                                    OldEnableAmount = g.Sum(i => i.OldEnableAmount),
                                    OpenPrice = g.Sum(i => i.OpenPrice),
                                    PositionPrice = g.Sum(i => i.PositionPrice),
                                    Margin = g.Sum(i => i.Margin),
                                    HoldProfit = g.Sum(i => i.HoldProfit),
                                })
                                .ToList();

                foreach (var hold in holds)
                {
                    // Per-unit prices need the contract multiplier, so a contract missing from
                    // ContractCodes keeps its summed prices and gets no ExchangeType.
                    var code = ContractCodes.FirstOrDefault(c => c.ContractCode == hold.ContractCode);
                    if (code != null)
                    {
                        hold.ExchangeType = code.ExchangeType;

                        // Example: HoldAmount 2, multiplier 10, summed OpenPrice 70000 gives 70000
                        // / (10 * 2) = 3500. A zero amount skips the division and leaves the sums.
                        if (hold.HoldAmount > 0)
                        {
                            hold.OpenPrice = hold.OpenPrice / (code.Multiplier * hold.HoldAmount);
                            hold.PositionPrice = hold.PositionPrice / (code.Multiplier * hold.HoldAmount);
                        }
                    }
                }

                // The whole list is replaced, so any position absent from the new query result
                // disappears from HoldInfos.
                HoldInfos = new ObservableCollection<FutuQryHoldResponse>(holds);
                EventAggregator.GetEvent<PubSubEvent<HoldUpdateMessage>>().Publish(new HoldUpdateMessage() { FundAccount = User.FundAccount });
            }
            else UcfContext.LogError(rsp.ErrorInfo, "查询持仓错误");
            return rsp;
        }

        /// <summary>
        /// 查询委托
        /// </summary>
        public virtual async Task<Reply> QueryEntrustInfo()
        {
            var req = new FutuQryEntrustRequest(User);
            var rsp = await User.Api.QueryEntrust(req);

            if (!rsp.HasError && rsp != null)
            {
                // EntrustLocker is taken before DealLocker, the same order used in QueryDealInfo
                // and HandleDealReturn; taking them in another order in new code could deadlock.
                lock (EntrustLocker)
                {
                    // Newest orders come first, matching HandleEntrustReturn, which inserts new
                    // returns at index 0.
                    EntrustInfos = new ObservableCollection<FutuQryEntrustResponse>(rsp.Result.OrderByDescending(e => e.EntrustTime));
                    lock (DealLocker)
                    {
                        foreach (var e in EntrustInfos)
                        {
                            // Each order's fill price and amount are rebuilt from whatever
                            // DealInfos currently holds, so orders queried before fills show no
                            // fill values until QueryDealInfo runs.
                            UpdateEntrustInfo(e);
                        }
                    }
                }
            }
            else UcfContext.LogError(rsp.ErrorInfo, "查询委托错误");

            return rsp;
        }

        /// <summary>
        /// 查询成交
        /// </summary>
        public virtual async Task<Reply> QueryDealInfo()
        {
            var req = new FutuQryDealRequest(User);
            var rsp = await User.Api.QueryDeal(req);

            if (!rsp.HasError && rsp != null)
            {
                lock (EntrustLocker)
                {
                    lock (DealLocker)
                    {
                        // After the fills are replaced, every existing order is recomputed against
                        // the new fill list.
                        DealInfos = new ObservableCollection<FutuQryDealResponse>(rsp.Result);
                        foreach (var e in EntrustInfos)
                        {
                            UpdateEntrustInfo(e);
                        }
                    }
                }
            }
            else UcfContext.LogError(rsp.ErrorInfo, "查询成交错误");

            return rsp;
        }

        public List<FutuQryEntrustResponse> GetEntrustInfos()
        {
            lock (EntrustLocker)
            {
                // Returns a copy made under the lock, so callers can enumerate it while handlers
                // keep changing the live collection.
                return EntrustInfos == null ? null : EntrustInfos.ToList();
            }
        }

        /// <summary>
        /// 独立线程异步处理委单回报和成交回报
        /// </summary>
        protected void HandleReturnCocurrent()
        {
            // GetConsumingEnumerable blocks while the queue is empty, so this task runs for the
            // life of the object and handles order returns one at a time in arrival order.
            Task.Run(() =>
            {
                foreach (var ret in entrustReturns.GetConsumingEnumerable())
                {
                    HandleEntrustReturn(ret);
                }
            });

            // A separate consumer for fills, so fills and order returns are handled independently
            // and their relative order is not preserved.
            Task.Run(() =>
            {
                foreach (var ret in dealReturns.GetConsumingEnumerable())
                {
                    HandleDealReturn(ret);
                }
            });
        }

        /// <summary>
        /// 查询合约品种信息
        /// </summary>
        public virtual async Task QueryContractCode()
        {
            // ContractCodes is static, so once any account has loaded a non-empty list, later
            // accounts skip the query.
            if (ContractCodes == null || ContractCodes.Count == 0)
            {
                var req = new FutuQryContractCodeRequest(User);
                var rsp = await User.Api.QueryContractCode(req);
                // On error the previous list, possibly empty, stays in place.
                if (!rsp.HasError) ContractCodes = rsp.Result;
                else UcfContext.LogError(string.Format("查询合约代码错误: {0}", rsp.ErrorInfo));
            }
        }

        /// <summary>
        /// 处理委托回报
        /// </summary>
        /// <param name="ret"></param>
        protected virtual void HandleEntrustReturn(FutuQryEntrustResponse ret)
        {
            #region 判断是否接入系统发单
            lock (EntrustLocker)
            {
                // Matches a return to an order placed through this system by FrontId, SessionId
                // and OrderRef, not by EntrustNo, because the first return may carry no order
                // number yet.
                var entrust = EntrustInfos.FirstOrDefault(e => e.FrontId == ret.FrontId
                                                                        && e.SessionId == ret.SessionId
                                                                        && e.OrderRef == ret.OrderRef);
                //未接入系统发单
                if(entrust==null)
                {
                    // The insert is posted to the UI thread because EntrustInfos is bound to
                    // views; the lookup itself happens on the consumer thread.
                    Execute.OnUIThread(() =>
                    {
                        EntrustInfos.Insert(0, ret);
                    });

                    EventAggregator.GetEvent<PubSubEvent<FutuEntrustUpdateMessage>>().Publish(new FutuEntrustUpdateMessage() { EntrustInfo = ret, AssetProp = this.User.AssetProp });
                }
                else//已接入系统发单
                {
                    //委托回报有效数据赋值给委托请求
                    entrust.EntrustNo = ret.EntrustNo;//委托编号可能为空
                    entrust.EntrustStatus = ret.EntrustStatus;
                    entrust.CancleInfo = ret.CancleInfo;
                    // The filled amount only grows. If a return reporting 2 arrives after one
                    // reporting 3, the order keeps 3.
                    entrust.BusinessAmount = Math.Max(entrust.BusinessAmount, ret.BusinessAmount);

                    EventAggregator.GetEvent<PubSubEvent<FutuEntrustUpdateMessage>>().Publish(new FutuEntrustUpdateMessage() { EntrustInfo = entrust, AssetProp = this.User.AssetProp });
                    
                }
            }
            #endregion

            // Every order return marks the account for refresh, whether or not it matched a known
            // order.
            NeedUpdate = true;
        }

        /// <summary>
        /// 处理成交回报
        /// </summary>
        /// <param name="ret"></param>
        protected virtual void HandleDealReturn(FutuQryDealResponse ret)
        {
            // The fill is added to DealInfos on the UI thread, while the code below runs on the
            // consumer thread without waiting for that insert.
            Execute.OnUIThread(() =>
            {
                lock (DealLocker)
                {
                    DealInfos.Insert(0, ret);
                }
            });

            lock (EntrustLocker)
            {
                // Fills are matched to orders by EntrustNo only, so a fill for an order not yet in
                // EntrustInfos updates nothing here.
                var entrust = EntrustInfos.FirstOrDefault(e => e.EntrustNo == ret.EntrustNo);
                if (entrust != null)
                {
                    lock (DealLocker)
                    {
                        // DealLocker is held as well because UpdateEntrustInfo reads DealInfos.
                        UpdateEntrustInfo(entrust);

                        EventAggregator.GetEvent<PubSubEvent<FutuEntrustUpdateMessage>>().Publish(new FutuEntrustUpdateMessage() { EntrustInfo = entrust, AssetProp = this.User.AssetProp });
                    }
                }
            }

            NeedUpdate = true;
        }

        private void EntrustReturn(FutuQryEntrustResponse ret)
        {
            // Called on the API's thread; it only logs, enqueues and publishes, and the real
            // processing happens on the consumer task.
            UcfContext.LogInfo(JsonConvert.SerializeObject(ret),"委托回报");
            entrustReturns.Add(ret);

            EventAggregator.GetEvent<PubSubEvent<EntrustReturnMessage>>().Publish(new EntrustReturnMessage() { EntrustReturn = ret,EntrustReturnType=NotificationType.Futu });
        }

        private void DealReturn(FutuQryDealResponse ret)
        {
            UcfContext.LogInfo(JsonConvert.SerializeObject(ret),"成交回报");

            // Like EntrustReturn, the fill is queued here and applied later by HandleDealReturn.
            dealReturns.Add(ret);

            EventAggregator.GetEvent<PubSubEvent<NotifyMessage>>().Publish(new NotifyMessage() { Message = ret, NotificationType = NotificationType.Futu,AssetProp=this.User.AssetProp });
        }

        /// <summary>
        /// 预检错误通知
        /// </summary>
        /// <param name="ret"></param>
        private void EntrustErrorReturn(CTPEntrustErrorReturn ret)
        {
            var error = ret.ErrorInfo;
            // When FrontId is 0, the order's details are added to the message: contract, direction
            // and open/close text from the converter, then amount and price. Example: price 3500.5
            // prints as 3500.5 under the five-place format.
            if (ret.FrontId == 0)
            {
                var converter = new CTPDictionaryConverter();
                error = string.Format("{0}\n\n{1} {2}{3} {4}＠{5:.#####}手", error, ret.ContractCode, converter.Convert(ret.EntrustBS, typeof(string), null, null), converter.Convert(ret.FuturesDirection, typeof(string), null, null), ret.EntrustAmount, ret.EntrustPrice);
            }

            EventAggregator.GetEvent<PubSubEvent<FutuEntrustErrorMessage>>().Publish(new FutuEntrustErrorMessage() { ErrorInfo = error });

            // After publishing, a blocking error box is shown with the same text.
            Bribebex.WPF.Core.MessageBox.Error(error, "报单警告");
        }

        /// <summary>
        /// 更新委托信息
        /// </summary>
        /// <param name="entrust"></param>
        private void UpdateEntrustInfo(FutuQryEntrustResponse entrust)
        {
            try
            {
                // Sums every fill with the same order number. Example with multiplier 10 and fills
                // of 2 at 100 and 3 at 110: balance 2*100*10 + 3*110*10 = 5300, amount 5, price
                // 5300 / 5 / 10 = 106.
                var deals = DealInfos.Where(d => d.EntrustNo == entrust.EntrustNo);
                if (deals.Count() > 0)
                {
                    var code = ContractCodes.FirstOrDefault(c => c.ContractCode == entrust.ContractCode);
                    // Without the contract in ContractCodes the order's fill fields are left
                    // unchanged.
                    if (code != null)
                    {
                        int amount = deals.Sum(d => d.BusinessAmount);
                        entrust.BusinessBalance = deals.Sum(d => d.BusinessAmount * d.BusinessPrice * code.Multiplier);
                        entrust.BusinessPrice = entrust.BusinessBalance / amount / code.Multiplier;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so one bad order does not stop the loops
                // that call this.
                UcfContext.LogException(ex);
            }
        }

        #region 事件上报
        private void SubscribeMessage()
        {
            // Each InitDataMessage requests contracts again on a background thread and replaces
            // the shared static list only on success.
            EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().Subscribe(async a =>
            {
                var req = new FutuQryContractCodeRequest(User);
                var rsp = await User.Api.QueryContractCode(req);
                if (!rsp.HasError) ContractCodes = rsp.Result;
            }, null, ThreadOption.BackgroundThread);
        }

        private async Task p_QueryConfirm()
        {
            // Defaults to not confirmed, so a failed query also leads to the confirmation dialog.
            bool isConfirmed=false;
            var req = new FutuQrySettlementConfirmRequest(User);
            var rsp = await User.Api.QuerySettlementConfirm(req);

            if (!rsp.HasError)
            {
                var confirmDate = rsp.Response.ConfirmDate;
                var initDate = User.InitDate;

                // Confirmed only when the returned confirm date string equals the user's InitDate
                // written as a number.
                isConfirmed= (confirmDate == initDate.ToString());
            }
            else UcfContext.LogError(string.Format("查询确认结算错误: {0}", rsp.ErrorInfo));

            if (!isConfirmed)
            {
                // Shows the settlement-confirm view as a modal dialog through the IoC container.
                var plugin = IoC.Get<IPlugin>("SettlementConfirmViewModel");
                IoC.Get<WindowManager>().ShowDialog(plugin);
            }
        }
        #endregion

        /// <summary>
        /// 初始化合约品种
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        private void InitContractCode()
        {
            // Runs on a thread-pool thread so InitData returns without waiting on the network.
            Task.Run(async () =>
            {
                try
                {
                    // Contracts are loaded first because the position and order price calculations
                    // below need each contract's multiplier.
                    await QueryContractCode();
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                }
                finally
                {
                    // Runs even if the query threw, so anything waiting on this flag is not left
                    // waiting forever.
                    ContractInitialized = true;
                }

                // Orders are queried before fills because QueryDealInfo recomputes fill values
                // over the current EntrustInfos. An exception in any step skips the later steps,
                // including the settlement check.
                try
                {
                    //资金
                    await QueryBalanceInfo();

                    //持仓
                    await QueryHoldInfo();

                    //委托
                    await QueryEntrustInfo();

                    //成交
                    await QueryDealInfo();

                    await p_QueryConfirm();
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                }

                // Periodic refresh starts once the initial load and settlement check have
                // finished, even if one of them threw.
                StartRefreshTimer();
            });
        }
    }
}
