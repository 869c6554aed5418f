/*
 * Keeps the strategy monitors of one fund account, sends orders when a monitor raises its
 * Triggered event, and logs each firing as a trigger record. OnTriggered works out the amount, may
 * split it, and hands each part to EntrustOrder. EntrustOrder maps a new request id to a new
 * trigger record, queues the record and sends a normal or margin order; replies and error
 * callbacks later look the request id up again and write the outcome into the record's remark. One
 * background consumer drains the queued records: it inserts them on the UI thread, saves the day's
 * record file, publishes a notification and saves the monitors. Monitors and records are kept as
 * JSON files named by fund account, and monitors can also be exported to and imported from CSV
 * files that have a fixed column layout per strategy type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using Microsoft.Win32;
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PBOXFAST.Strategy;
using Bribebex.Core;
using System.Threading.Tasks;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Constant = Bribebex.PBOXFAST.Infrastructure.Constant;
using Execute = Bribebex.WPF.Core.Execute;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PBOXFAST.StrategyMonitor.Models
{
    /// <summary>
    /// The same instance serves as the live model bound to the view and as the object written to
    /// the monitor JSON file. A public property added here is therefore serialized by
    /// Newtonsoft.Json unless it carries JsonIgnore. The bound properties keep their values through
    /// GetValue and SetValue from the base class rather than in backing fields declared here.
    /// </summary>
    public class MonitorData : BindableBase
    {
        /// <summary>
        /// 监控数据最大数量
        /// </summary>
        public const int MONITOR_SIZE = 100;

        /// <summary>
        /// 委托响应委托锁
        /// </summary>
        private readonly object _responseLocker = new object();

        /// <summary>
        /// 请求唯一标识对应监控记录唯一标识
        /// </summary>
        private ConcurrentDictionary<int, int> _requestAndTriggerDic;

        /// <summary>
        /// Backing field for SecuUser. The account supplies the fund account used in both JSON file
        /// names, the credentials copied into every normal order, and the Api object that sends
        /// those orders.
        /// </summary>
        private SecuUser _secuUser;
        /// <summary>
        /// The setter is private, so only the constructor assigns the account. Derived types can
        /// read it but cannot swap it, which keeps the file names and order credentials tied to one
        /// account for the instance's lifetime.
        /// </summary>
        protected SecuUser SecuUser { get { return _secuUser; } private set { _secuUser = value; } }

        /// <summary>
        /// 菜单标识
        /// </summary>
        private int _toolMenuId;

        /// <summary>
        /// 监控数据序列化文件
        /// </summary>
        private string monitorDataJsonFileName = "";

        /// <summary>
        /// 策略监控数据序列化文件
        /// </summary>
        private string triggerRecordJsonFileName = "";

        /// <summary>
        /// This field is static, so each new MonitorData overwrites it with the same global
        /// aggregator.
        /// </summary>
        private static IEventAggregator eventAggregator;
        /// <summary>
        /// Producer-consumer queue of trigger records. OnTriggered and EntrustOrder add to it on
        /// whatever thread raises a monitor's Triggered event, and the task started by
        /// StartTriggerNotify is its only reader. It has no bound, so Add never blocks the trigger
        /// path; records wait here until the consumer inserts them on the UI thread.
        /// </summary>
        private BlockingCollection<TriggerRecord> notifyCollection = new BlockingCollection<TriggerRecord>();

        /// <summary>
        /// Holds the short names of the configured account strategy types. ImportFile keeps only
        /// rows whose type is in this list.
        /// </summary>
        private readonly List<string> secuUserTypeList = new List<string>();

        /// <summary>
        /// 委托类型描述列表
        /// </summary>
        private List<MonitorType> monitorTypeList;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="secuUser"></param>
        /// <param name="toolMenuId"></param>
        public MonitorData(SecuUser secuUser, int toolMenuId)
        {
            // {0} is the fund account, so each account keeps its own monitor file.
            monitorDataJsonFileName = "StrategyMonitorData_{0}.json";
            // {0} is the fund account and {1} is the current date, so there is one trigger log
            // file per account per day, named like
            // StrategyTriggerRecord_<account>_<yyyyMMdd>.json.
            triggerRecordJsonFileName = "StrategyTriggerRecord_{0}_{1:yyyyMMdd}.json";

            // The collections are created before StartTriggerNotify and RegisterMsg run, because
            // the consumer and the reply handlers read TriggerRecords as soon as anything arrives.
            // MonitorItems starts empty and is replaced as a whole if LoadMonitorData later finds
            // a saved file.
            MonitorItems = new ObservableCollection<MonitorItem>();

            // This is only the in-memory list of today's triggers. LoadTriggerRecords swaps in a
            // new collection read from the day's file, and the consumer inserts each new record at
            // index 0.
            TriggerRecords = new ObservableCollection<TriggerRecord>();

            // Maps each RequestId sent by EntrustOrder to the TriggerId of the record logged for
            // it. It has to exist before RegisterMsg subscribes, because both reply handlers call
            // TryGetValue on it.
            _requestAndTriggerDic = new ConcurrentDictionary<int, int>();

            // The menu id is passed to TradeHelper when each order is built, to fill OpEntrustWay
            // and OpStation for both normal and margin requests.
            _toolMenuId = toolMenuId;

            // LoadMonitorData, LoadTriggerRecords and both save methods format their file names
            // with SecuUser.FundAccount, and CommonEntrust reads its credentials from it, so the
            // account must be set before any of them runs.
            SecuUser = secuUser;

            //获取全局事件聚合器
            eventAggregator = IoC.Get<IEventAggregator>();

            //异步处理触发
            StartTriggerNotify();

            // From here on, entrust updates and error callbacks reach ResponseHandler and
            // UfxCallback_OnErrorResponse. This class has no code that removes these
            // subscriptions.
            RegisterMsg();

            // Reads the items of the SECU_USER_TYPE section of the global system configuration.
            // The cast to Global throws InvalidCastException if IGlobal resolves to another type,
            // and by then the consumer task and the reply subscriptions have already started.
            foreach (var item in ((Global)IoC.Get<IGlobal>()).SystemConfig[Constant.SECU_USER_TYPE].Items)
            {
                // The COF_VALUE attribute holds a dotted type name. If it is null, the LastIndexOf
                // call on the next line throws and the constructor fails.
                var fullSecuUserType = item.GetAttribute(Constant.COF_VALUE);
                // Keeps only the text after the last '.', so "A.B.TimeStrategy" gives
                // "TimeStrategy". A value without a '.' is kept whole, because LastIndexOf returns
                // -1 and the substring then starts at 0. ImportFile compares these names with
                // StrategyType names.
                var secuUserType = fullSecuUserType.Substring(fullSecuUserType.LastIndexOf('.') + 1).Trim();
                // Duplicates are kept as they are. ImportFile only checks whether a name is
                // present, so a repeated entry has no effect.
                secuUserTypeList.Add(secuUserType);
            }
        }

        #region 本地消息

        /// <summary>
        /// 接收本地消息
        /// </summary>
        private void RegisterMsg()
        {
            // The aggregator is resolved from IoC again here rather than read from the static
            // field. With ThreadOption.BackgroundThread the handlers run on a background thread,
            // which is why ResponseHandler moves its collection work to the UI thread itself.
            var ea = IoC.Get<IEventAggregator>();
            // Both normal and margin entrust updates arrive on background threads and share
            // ResponseHandler.
            ea.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Subscribe(e =>
            {
                // EntrustInfo is passed on as an object; ResponseHandler uses its runtime type to
                // tell a normal response from a margin response.
                ResponseHandler(e.EntrustInfo);
            }, null, ThreadOption.BackgroundThread);

            // Margin replies go through the same map and handler, so a margin order sent by
            // CreditEntrust is matched back through its RequestId exactly like a normal one.
            ea.GetEvent<PubSubEvent<MarginEntrustUpdateMessage>>()
                .Subscribe(e =>
                {
                    ResponseHandler(e.EntrustInfo);
                }, null, ThreadOption.BackgroundThread);

            // The UFX error callback is a plain event. Its handler moves the work to a worker task
            // so that the callback thread is released quickly.
            UfxCallback.OnErrorResponse += UfxCallback_OnErrorResponse;
        }

        /// <summary>
        /// 委托响应处理程序
        /// </summary>
        /// <param name="response"></param>
        private void ResponseHandler(object response)
        {
            var requestId = 0;
            var entrustNo = string.Empty;
            // Other response types leave requestId at 0, and they only match a record if 0 was
            // ever used as a request id.
            if (response is EntrustQryResponse)
            {
                // RequestId is compared with the ids EntrustOrder stored in _requestAndTriggerDic.
                // EntrustNo is the entrust number carried by the response, and it is the text
                // shown in the remark.
                requestId = (response as EntrustQryResponse).RequestId;
                entrustNo = (response as EntrustQryResponse).EntrustNo;
            }
            else if (response is MarginEntrustQryResponse)
            {
                // The same two fields are read from a margin response, which is how an order sent
                // by CreditEntrust is matched.
                requestId = (response as MarginEntrustQryResponse).RequestId;
                entrustNo = (response as MarginEntrustQryResponse).EntrustNo;
            }

            var triggerId = 0;
            // Replies for orders not placed through EntrustOrder find no entry and are ignored.
            // The entry stays in the map after a match, so a second update for the same request
            // still finds the record, and the remark check below then leaves it unchanged.
            if (_requestAndTriggerDic.TryGetValue(requestId, out triggerId))
            {
                // This lock is shared with the notify consumer, so outcome updates and new record
                // inserts are marshalled to the UI thread one at a time and saved in a consistent
                // order.
                lock (_responseLocker)
                {
                    Execute.OnUIThread(() =>
                    {
                        // The record is looked up by TriggerId in the bound collection, so the
                        // outcome can only be written once the consumer has inserted that record.
                        var record = TriggerRecords.FirstOrDefault(t => t.TriggerId == triggerId);
                        // Only records still marked "策略" are updated. CommonEntrust and
                        // CreditEntrust set that mark just before sending, so the first reply wins
                        // and later replies for the same request change nothing. Records marked
                        // "持仓为0" or with the split-limit remark are never touched, because no
                        // order was sent for them.
                        if (record != null && record.Remark == "策略")
                        {
                            // Only the part of the entrust number before the first '&' is kept.
                            // For example, "12345&1" becomes "委托成功(12345)". A number with no '&'
                            // is kept whole.
                            record.Remark = string.Format("委托成功({0})", entrustNo.Split('&')[0]);
                            // The file is saved right after the remark changes, so today's file
                            // matches the outcome shown in the list.
                            SaveTriggerRecords();
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Registered in RegisterMsg. Only Context and ERROR_INFO are used: the first to find the
        /// request, the second as the text of the failure remark.
        /// </summary>
        private void UfxCallback_OnErrorResponse(int HANDLE, string ERROR_INFO, int nFunctionNo, int Context)
        {
            // The work runs on a worker task so the callback returns at once. The record lookup
            // and save then run on the UI thread, the same as for success replies.
            Task.Run(() =>
            {
                // The Context value passed to the API call is the requestId, which is how an error
                // is matched back to its trigger record.
                var requestId = Context;
                // The error text is copied into a local for the UI-thread closure below.
                var errorInfo = ERROR_INFO;

                var triggerId = 0;
                // An error whose Context matches no stored request id changes nothing. This covers
                // failures of calls not made through EntrustOrder.
                if (_requestAndTriggerDic.TryGetValue(requestId, out triggerId))
                {
                    // The error path takes the same lock as the success path and the consumer, so
                    // an error and a success for one request are applied one after the other.
                    lock (_responseLocker)
                    {
                        Execute.OnUIThread(() =>
                        {
                            var record = TriggerRecords.FirstOrDefault(t => t.TriggerId == triggerId);
                            if (record != null && record.Remark == "策略")
                            {
                                // For an error text E the remark becomes "委托失败(E)". Unlike the
                                // success path, the text is kept whole and is not split on '&'.
                                record.Remark = string.Format("委托失败({0})", errorInfo);
                                SaveTriggerRecords();
                            }
                        });
                    }
                }
            });
        }

        #endregion

        #region Binding

        /// <summary>
        /// Bound to the select-all box. The getter only returns the stored value, so it does not
        /// change when individual items' IsChecked flags change later.
        /// </summary>
        public bool IsCheckedAll
        {
            // Setting the value pushes it to every current item. Items added later keep their own
            // IsChecked.
            get { return GetValue(() => IsCheckedAll); }
            set
            {
                SetValue(() => IsCheckedAll, value, () =>
                {
                    // The loop touches every item, so IsCheckedAll must be set on the thread that
                    // owns MonitorItems. ExportMonitorData later uses these IsChecked flags to
                    // choose what to export.
                    foreach (var item in MonitorItems)
                    {
                        item.IsChecked = value;
                    }
                });
            }
        }

        /// <summary>
        /// 监控数据
        /// </summary>
        public ObservableCollection<MonitorItem> MonitorItems
        {
            // MonitorItems has no JsonIgnore, so SaveMonitorData writes it to the monitor file and
            // LoadMonitorData reads it back. LoadMonitorData replaces the whole collection through
            // this setter.
            get { return GetValue(() => MonitorItems); }
            set { SetValue(() => MonitorItems, value); }
        }

        /// <summary>
        /// 策略触发记录
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<TriggerRecord> TriggerRecords
        {
            // Left out of the monitor file because SaveTriggerRecords saves the records on their
            // own, one file per account per day.
            get { return GetValue(() => TriggerRecords); }
            set { SetValue(() => TriggerRecords, value); }
        }

        #endregion

        #region 监控数据操作

        /// <summary>
        /// 监控数据新增
        /// </summary>
        /// <param name="item"></param>
        public void Add(MonitorItem item)
        {
            // Add and Remove must stay paired, or a removed item could still place orders through
            // OnTriggered.
            item.Triggered += OnTriggered;

            // The handler is subscribed before the item is added, so the item can fire as soon as
            // it is in the list. Add does not check MONITOR_SIZE; that limit is checked only in
            // ImportMonitorData.
            MonitorItems.Add(item);
        }

        /// <summary>
        /// 监控数据删除
        /// </summary>
        /// <param name="item"></param>
        public void Remove(MonitorItem item)
        {
            // Removing a handler that was never attached has no effect on a delegate, so Remove
            // does not throw for an item that was added without Add.
            item.Triggered -= OnTriggered;

            // If the same item is in the list twice, ObservableCollection.Remove drops only the
            // first occurrence.
            MonitorItems.Remove(item);
        }

        /// <summary>
        /// 监控数据更新(连接更新、数据更新、开始监听)
        /// </summary>
        public void Update()
        {
            //删除超时的监控记录
            MonitorItems.Remove(item => item.MonitorStatus == MonitorStatus.Completed && int.Parse(DateTime.Now.ToString("yyyyMMdd")) > item.CreateDate);

            // This runs after completed items from earlier days have been removed, so only the
            // remaining items get the strategy fill-in, a new snapshot and a handler. CreateDate
            // and today are both yyyyMMdd integers, so comparing them as numbers orders days
            // correctly. A completed item created today stays until an Update on a later day.
            foreach (var item in MonitorItems)
            {
                // Older saved strategies may lack a stock type or exchange type, so these are
                // filled in from the item before quotes are requested.
                if (string.IsNullOrEmpty(item.Strategy.StockType))
                {
                    // Strategy must be set on every loaded item; a null Strategy makes this access
                    // throw and stops the rest of Update.
                    item.Strategy.StockType = item.StockType;
                }
                if (string.IsNullOrEmpty(item.Strategy.ExchangeType))
                {
                    // The exchange type is derived from the item's market code with the same
                    // helper that OnTriggered uses.
                    item.Strategy.ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(item.MarketCode);
                }

                //重新获取行情快照
                QuoteHelper.GetSnapshot(item.StockCode, item.MarketCode, snapshot => item.Snapshot = snapshot);

                //监控触发处理
                if (item.Triggered == null)
                {
                    // The null check prevents a second subscription when Update runs on items
                    // already hooked by Add or by an earlier Update. If any other handler is
                    // already attached, OnTriggered is not added at all.
                    item.Triggered += OnTriggered;
                }
            }
        }

        /// <summary>
        /// 监控触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTriggered(object sender, EventArgs e)
        {
            // Handlers are attached only to MonitorItem, so the null check only guards against
            // other senders.
            var item = sender as MonitorItem;//监控触发的启动项
            // If the sender is not a MonitorItem, the handler does nothing.
            if (item != null)
            {
                // The exchange type feeds the split rules below and every record built for this
                // firing. It is derived from the market code, not read from the strategy.
                var exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(item.MarketCode);//交易所代码

                // The amount is worked out when the trigger fires, for example from holdings. Zero
                // means there is nothing to order.
                var entrustAmount = item.GetEntrustAmount();//监控触发的委托数量

                //剩余数量为0直接加入执行队列
                if (entrustAmount == 0)
                {
                    // A record is still made so that the firing shows in the log and the
                    // notification. No RequestId is made because nothing is sent.
                    var triggerId = TriggerId.New();

                    // The fields match the ones EntrustOrder sets, so this log row differs from a
                    // sent order only in its remark and its amount of 0.
                    var record = new TriggerRecord
                    {
                        TriggerId = triggerId,
                        TriggerTime = DateTime.Now,
                        StockCode = item.StockCode,
                        StockName = item.StockName,
                        EntrustBS = item.TriggerAction.MonitorType.EntrustBS,
                        ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(item.MarketCode),
                        EntrustType = item.TriggerAction.MonitorType.EntrustType,
                        EntrustAmountType = item.TriggerAction.EntrustAmountType,
                        EntrustAmount = entrustAmount,
                        EntrustPriceType = item.TriggerAction.EntrustPriceType,
                        EntrustPrice = item.GetEntrustPrice(),
                        Remark = "持仓为0",
                    };

                    // The record is queued rather than inserted directly, so it goes through the
                    // same consumer as sent orders and keeps its place in trigger order.
                    notifyCollection.Add(record);

                    // Returning here skips the split checks, since an amount of 0 has nothing to
                    // split.
                    return;
                }

                // The stock type and split type go to both TradeHelper calls below, together with
                // the exchange type and the strategy's NodeType.
                var stockType = item.StockType;//监控触发的证券类型

                var splitType = item.SplitType;//监控触发的拆单类型

                // "0160" and the passive split mode are passed as they stand. Automatic splitting
                // can force a split even when the item is set to no split.
                var autoSplit = TradeHelper.IsAutoSplit(splitType, SplitModeEnum.Passive, stockType, exchangeType, "0160", entrustAmount, item.Strategy.NodeType);

                //不拆单
                if (splitType == SplitTypeEnum.NoSplit && !autoSplit)
                {
                    // One order with the full amount, which means one request id and one trigger
                    // record.
                    EntrustOrder(item, entrustAmount);
                    return;
                }

                //智能拆单
                var entrustAmountList = TradeHelper.GetSplitAmountList(splitType, SplitModeEnum.Passive, stockType, exchangeType, "0160", entrustAmount, false, item.Strategy.NodeType);

                // If the split would produce more orders than the IntelligentEntrustMaxCount
                // setting allows, nothing is sent and one record with the limit remark is logged
                // instead.
                var intelligentEntrustMaxCount = SettingService.Read<int>("IntelligentEntrustMaxCount");
                // Example: if the split list has 12 parts and IntelligentEntrustMaxCount reads 10,
                // no part is sent and a single record carries the full unsplit amount.
                if (entrustAmountList.Count > intelligentEntrustMaxCount)
                {
                    // The limit record gets no RequestId either, so no reply can ever update it.
                    var triggerId = TriggerId.New();

                    var record = new TriggerRecord
                    {
                        TriggerId = triggerId,
                        TriggerTime = DateTime.Now,
                        StockCode = item.StockCode,
                        StockName = item.StockName,
                        EntrustBS = item.TriggerAction.MonitorType.EntrustBS,
                        ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(item.MarketCode),
                        EntrustType = item.TriggerAction.MonitorType.EntrustType,
                        EntrustAmountType = item.TriggerAction.EntrustAmountType,
                        EntrustAmount = entrustAmount,
                        EntrustPriceType = item.TriggerAction.EntrustPriceType,
                        EntrustPrice = item.GetEntrustPrice(),
                        Remark = "已达当日智能拆单交易总量上限次数",
                    };

                    // Queued through the same consumer path as the zero-amount record.
                    notifyCollection.Add(record);

                    return;
                }

                // Each part becomes its own request and trigger record, so the log shows one line
                // per part.
                for (int i = 0; i < entrustAmountList.Count; i++)
                {
                    // The parts are sent in list order, one EntrustOrder call each. A later part
                    // is sent even if an earlier one later fails, because failures arrive only
                    // afterwards through the callbacks.
                    var amount = entrustAmountList[i];
                    EntrustOrder(item, amount);
                }
            }
        }

        /// <summary>
        /// 下单委托
        /// </summary>
        /// <param name="item"></param>
        /// <param name="entrustAmount"></param>
        private void EntrustOrder(MonitorItem item, int entrustAmount)
        {
            //记录请求委托
            var triggerId = TriggerId.New();
            // The two ids come from separate generators. The map entry added below is the only
            // link between them.
            var requestId = RequestId.New();
            // Links the request to its trigger record before the order is sent, so a fast reply
            // can already find it. The dictionary is concurrent because replies and errors read it
            // on background threads; TryAdd keeps an existing link, so each call must get a new
            // RequestId.
            _requestAndTriggerDic.TryAdd(requestId, triggerId);

            // No Remark is set here. CommonEntrust or CreditEntrust sets "策略" before sending, and
            // that mark is what later lets the outcome be written.
            var record = new TriggerRecord
            {
                TriggerId = triggerId,
                TriggerTime = DateTime.Now,
                StockCode = item.StockCode,
                StockName = item.StockName,
                EntrustBS = item.TriggerAction.MonitorType.EntrustBS,
                ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(item.MarketCode),
                EntrustType = item.TriggerAction.MonitorType.EntrustType,
                EntrustAmountType = item.TriggerAction.EntrustAmountType,
                EntrustAmount = entrustAmount,
                EntrustPriceType = item.TriggerAction.EntrustPriceType,
                EntrustPrice = item.GetEntrustPrice(),
            };

            //记录策略触发记录
            notifyCollection.Add(record);

            // EntrustType '0' is a normal order. Every other type ('9', '6', '7' in
            // GetEntrustDescription) goes through the margin account.
            if (item.TriggerAction.MonitorType.EntrustType == '0')
            {
                //普通委托
                CommonEntrust(item, record, requestId);
            }
            else
            {
                // The credit user is read from the global object. If it is null, the record has
                // already been queued but no order is sent, and the record never gets the "策略"
                // mark, so neither reply handler updates it.
                var cUser = (CreUser)((Global)IoC.Get<IGlobal>()).CreUser;

                //信用委托
                if (cUser != null)
                {
                    // Its return value is discarded, the same as the return value of
                    // CommonEntrust.
                    CreditEntrust(item, record, requestId, cUser);
                }
            }
        }
        #endregion

        #region 监控数据操作

        /// <summary>
        /// 监控数据加载
        /// </summary>
        public void LoadMonitorData()
        {
            // Example file name: fund account A gives "StrategyMonitorData_A.json".
            // TypeNameHandling.Auto makes Newtonsoft.Json store the concrete type when it differs
            // from the declared one, so each Strategy comes back as its own class such as
            // TimeAdvancedStrategy or MAStrategy.
            var monitorData = DataHelper.LoadUserToolJsonData<MonitorData>(string.Format(monitorDataJsonFileName, SecuUser.FundAccount), false, TypeNameHandling.Auto);
            // A null result leaves the current monitors as they are.
            if (monitorData != null)
            {
                // IsCheckedAll is set while MonitorItems is still the old collection, so its
                // setter pushes the value to the old items. The loaded items keep the IsChecked
                // values stored in the file.
                IsCheckedAll = monitorData.IsCheckedAll;
                // The loaded collection replaces the current one, so items added before loading
                // are dropped. Update then hooks their triggers.
                MonitorItems = monitorData.MonitorItems;

                //监控数据加载后更新(重新获取行情快照,重新监听流水事件)
                Update();
            }
        }

        /// <summary>
        /// 策略触发记录加载
        /// </summary>
        public void LoadTriggerRecords()
        {
            // Only today's file is read, so after the date changes the list starts empty. If the
            // file is missing or unreadable (null), the current collection is kept.
            var triggerRecords = DataHelper.LoadUserToolJsonData<List<TriggerRecord>>(string.Format(triggerRecordJsonFileName, SecuUser.FundAccount, DateTime.Now), false, TypeNameHandling.Auto);

            if (triggerRecords != null)
            {
                // The list is wrapped in a new collection that replaces the current instance.
                // Records held in memory but missing from the file are dropped.
                TriggerRecords = new ObservableCollection<TriggerRecord>(triggerRecords);
            }
        }

        /// <summary>
        /// 监控数据保存
        /// </summary>
        public void SaveMonitorData()
        {
            // this is never null inside an instance method, so this check does not stop anything.
            if (this == null)
            {
                return;
            }

            // The whole instance is serialized, which writes MonitorItems and IsCheckedAll;
            // TriggerRecords is skipped because of JsonIgnore. The 0 argument is passed as it
            // stands.
            try
            {
                // Save failures are logged only. The user gets no message and the previous file
                // stays as it was.
                DataHelper.SaveUserToolJsonData<MonitorData>(string.Format(monitorDataJsonFileName, SecuUser.FundAccount), this, TypeNameHandling.Auto, 0);
            }
            catch (Exception ex)
            {
                // Only the exception is logged, so the trigger consumer that calls this method
                // goes on with the next record.
                UcfContext.LogException(ex);
            }
        }

        /// <summary>
        /// 策略触发记录保存
        /// </summary>
        public void SaveTriggerRecords()
        {
            if (this == null)
            {
                return;
            }

            // Only records whose trigger time falls on today are written. The file name also
            // carries today's date, so yesterday's file is left as it was.
            var todayTriggerRecords = TriggerRecords.Where(t => t.TriggerTime.ToString("yyyyMMdd") == DateTime.Now.ToString("yyyyMMdd")).ToList();
            // With no records for today nothing is written, so an existing file is never replaced
            // with an empty list.
            if (todayTriggerRecords.Count == 0)
            {
                return;
            }

            // Unlike SaveMonitorData, a failure here is not caught and reaches the caller.
            DataHelper.SaveUserToolJsonData<List<TriggerRecord>>(string.Format(triggerRecordJsonFileName, SecuUser.FundAccount, DateTime.Now), todayTriggerRecords, TypeNameHandling.Auto, 0);
        }
        #endregion

        #region 监控数据导入导出

        /// <summary>
        /// 监控数据导入
        /// </summary>
        public void ImportMonitorData()
        {
            // Only one CSV file can be chosen at a time.
            var dialog = new OpenFileDialog
            {
                Multiselect = false,
                Title = "监控数据导入",
                Filter = "CSV文件|*.csv",
            };

            // ShowDialog returns a nullable bool, and only an explicit true continues. Closing or
            // cancelling the dialog does nothing.
            if (dialog.ShowDialog() == true)
            {
                var errorInfo = "";

                var monitorItems = new List<MonitorItem>();
                Exception ex;
                monitorItems = ImportFile(dialog.FileName, out ex);
                // ImportFile can return items and an exception together when parsing stopped
                // partway. The message is kept so that it can be shown next to the count.
                if (ex != null)
                {
                    errorInfo = ex.Message + "\r\n";
                }

                // An empty result with no exception means every row was filtered out, which is a
                // warning rather than an error.
                if (monitorItems == null || monitorItems.Count == 0)
                {
                    // With ex set, the file could not be read or parsing stopped before any valid
                    // row, and both cases are reported as a failed import with the exception text.
                    if (ex != null)
                    {
                        MessageBox.Warn(string.Format("导入监控数据失败.{0}", errorInfo), "提示");
                        return;
                    }
                    else
                    {
                        // Without an exception, every row was left out by the filters in
                        // ImportFile.
                        MessageBox.Warn("没有可导入的监控数据.", "警告");
                        return;
                    }
                }

                // Counts only the items actually added to MonitorItems, not the rows read from the
                // file.
                var importedCount = 0;

                // Set when MONITOR_SIZE cuts the import short. It switches the final dialog to the
                // limit message.
                var isShowMessage = false;//是否显示消息

                var snapshotDic = new Dictionary<Tuple<string, string>, QuoteSnapshot>();

                // One quote code per parsed item. Repeated codes are requested as they stand.
                var quoteCodeList = new List<QuoteCode>();
                foreach (var item in monitorItems)
                {
                    QuoteCode quoteCode = new QuoteCode
                    {
                        ProdCode = item.StockCode,
                        MarketCode = item.MarketCode
                    };
                    quoteCodeList.Add(quoteCode);
                }

                // Snapshots are keyed by code and exchange type, with only the first snapshot kept
                // for a repeated key. The lookup below builds its key the same way from
                // Strategy.ExchangeType.
                QuoteHelper.GetSnapshotList(quoteCodeList, (snapshotList) =>
                {
                    foreach (var item in snapshotList)
                    {
                        // The key uses the exchange type converted from the snapshot's market
                        // code, so one code on two exchanges gives two separate entries.
                        Tuple<string, string> key = new Tuple<string, string>(item.ProdCode, MarketExchangeTypeHelper.MarketCodeToExchangeType(item.MarketCode));

                        if (!snapshotDic.ContainsKey(key))
                            snapshotDic.Add(key, item);
                    }
                });
                // The loop below reads snapshotDic right after GetSnapshotList returns, so it uses
                // only the snapshots delivered by then. Items are handled in file order, so when
                // the limit is reached the dropped rows are the ones at the end of the file.
                foreach (var item in monitorItems)
                {
                    // The limit is checked before each add, against the total number of monitors
                    // including ones already loaded. Once it is reached the remaining rows are
                    // dropped and the limit dialog replaces the normal summary.
                    if (MonitorItems.Count >= MONITOR_SIZE)
                    {
                        // The flag is set only here, just before the loop stops.
                        isShowMessage = true;
                        break;
                    }

                    // Items without a strategy, and completed items, are skipped without being
                    // counted or reported.
                    if (item.Strategy != null && item.MonitorStatus != MonitorStatus.Completed)
                    {
                        // This is the same fill-in as in Update. It only changes strategies whose
                        // fields ImportFile left empty.
                        if (string.IsNullOrEmpty(item.Strategy.StockType))
                        {
                            item.Strategy.StockType = item.StockType;
                        }
                        if (string.IsNullOrEmpty(item.Strategy.ExchangeType))
                        {
                            item.Strategy.ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(item.MarketCode);
                        }

                        //重新获取行情快照
                        Tuple<string, string> key = new Tuple<string, string>(item.StockCode, item.Strategy.ExchangeType);
                        QuoteSnapshot quoteSnapshot;
                        // An item with no matching snapshot is still imported, keeping the market
                        // code and name from the file.
                        if (snapshotDic.TryGetValue(key, out quoteSnapshot))
                        {
                            // A snapshot from a market outside IsSupportedMarket rejects the item
                            // and adds a line to the failure text. Such items are not counted.
                            if (!IsSupportedMarket(quoteSnapshot))
                            {
                                // Each rejected row adds one line naming its code and exchange
                                // type. Several rejections add up in errorInfo, after any parse
                                // error text.
                                errorInfo += string.Format("暂不支持期权代码[{0}|{1}]的监控.\r\n", item.StockCode, item.Strategy.ExchangeType);
                                continue;
                            }

                            // The snapshot is attached now, so a new monitor has a quote without
                            // waiting for Update.
                            item.Snapshot = quoteSnapshot;
                            // The market code from the quote replaces the one derived from the
                            // file's exchange type.
                            item.MarketCode = quoteSnapshot.MarketCode;

                            // A name from the file is kept. The quote name only fills a blank
                            // cell.
                            if (string.IsNullOrEmpty(item.StockName))
                            {
                                item.StockName = quoteSnapshot.Name;
                            }
                        }

                        //监控触发处理
                        if (item.Triggered == null)
                        {
                            // Imported items are added straight to MonitorItems without going
                            // through Add, which is why the handler is hooked here. ImportFile has
                            // already set their status to Disabled.
                            item.Triggered += OnTriggered;
                        }

                        // The count goes up only for items that reach MonitorItems. Rejected and
                        // skipped rows are not counted.
                        importedCount++;
                        // The item goes into the bound collection here. It is written to the
                        // monitor file at the next SaveMonitorData call.
                        MonitorItems.Add(item);
                    }
                }

                // There are three outcomes: limit reached, some rows failed, or full success.
                // Example: 5 rows imported and one option rejected gives "共导入5条监控数据.失败的记录:"
                // followed by the rejection line.
                if (!isShowMessage)
                {
                    if (!string.IsNullOrEmpty(errorInfo))
                    {
                        MessageBox.Info(string.Format("共导入{0}条监控数据.失败的记录:\r\n{1}", importedCount, errorInfo), "提示");
                    }
                    else
                    {
                        MessageBox.Success(string.Format("共导入{0}条监控数据.", importedCount), "提示");
                    }
                }
                else
                {
                    // When the limit message is shown, any text collected in errorInfo is not
                    // shown.
                    MessageBox.Success(string.Format("监控数据达到上限{0}条.共导入{1}条监控数据.", MONITOR_SIZE, importedCount), "提示");
                }
            }
        }

        /// <summary>
        /// 监控数据导出
        /// </summary>
        public void ExportMonitorData()
        {
            // When there are no monitors the warning is shown, but when none are checked the
            // method returns without a message.
            if (MonitorItems.Count == 0)
            {
                MessageBox.Warn("没有可导出的监控数据.", "错误");
                return;
            };

            // Collects the checked items in list order, which is the order their rows will appear
            // in each CSV.
            var selectedMonitorItems = new List<MonitorItem>();

            for (var i = 0; i < MonitorItems.Count; i++)
            {
                var monitorItem = MonitorItems[i];
                if (monitorItem.IsChecked)
                {
                    selectedMonitorItems.Add(monitorItem);
                }
            }

            // If nothing is checked, no folder dialog is shown.
            if (selectedMonitorItems.Count == 0)
                return;

            // The exporter groups the items by strategy class and writes one CSV per class into
            // the chosen folder.
            ExportToStantardAndCreditTable(selectedMonitorItems);
        }

        #endregion

        #region 通知事件

        /// <summary>
        /// 监控触发通知
        /// </summary>
        /// <param name="record"></param>
        private void MonitorTriggerNotify(TriggerRecord record)
        {
            // The notification copies the record's order fields but not its TriggerId or Remark.
            // Listeners therefore see what was triggered, not how the order turned out.
            var strategyNotificationInfo = new StrategyNotificationInfo
            {
                TriggerTime = record.TriggerTime,
                StockCode = record.StockCode,
                StockName = record.StockName,
                EntrustBS = record.EntrustBS,
                EntrustAmountType = record.EntrustAmountType,
                EntrustAmount = record.EntrustAmount,
                EntrustPriceType = record.EntrustPriceType,
                EntrustPrice = record.EntrustPrice,
                EntrustType = record.EntrustType,
                ExchangeType = record.ExchangeType,
            };
            // Uses the static aggregator set in the constructor. The message is tagged
            // StrategyMonitor so that listeners can tell it from other notification kinds.
            eventAggregator.GetEvent<PubSubEvent<NotifyMessage>>().Publish(new NotifyMessage
            {
                Message = strategyNotificationInfo,
                NotificationType = NotificationType.StrategyMonitor
            });
        }
        #endregion

        /// <summary>
        /// 监听线程处理
        /// </summary>
        private void StartTriggerNotify()
        {
            // Started once from the constructor. Task.Factory.StartNew with no options runs the
            // loop on a thread-pool thread and keeps that thread for as long as the loop runs.
            Task.Factory.StartNew(new Action(() =>
            {
                // This is a single long-running consumer. GetConsumingEnumerable blocks until a
                // record arrives and never ends, because the collection is never marked complete.
                // Records are handled strictly in the order they were triggered.
                foreach (var record in notifyCollection.GetConsumingEnumerable())
                {
                    lock (_responseLocker)
                    {
                        Execute.OnUIThread(() =>
                        {
                            // Index 0 keeps the newest trigger at the top of the list. The records
                            // file is rewritten after every insert.
                            TriggerRecords.Insert(0, record);
                            // Saving in the same UI-thread step means the written file includes
                            // the record just inserted, as long as its trigger time is today.
                            SaveTriggerRecords();
                        });
                    }
                    // Notification and saving the monitors run outside the lock and off the UI
                    // thread. Saving the monitors after each trigger keeps any status change made
                    // by the firing item on disk.
                    MonitorTriggerNotify(record);
                    SaveMonitorData();
                }
            }));
        }

        #region Help

        /// <summary>
        /// 文件导入(以下标为准)
        /// </summary>
        /// <returns></returns>
        private List<MonitorItem> ImportFile(string filePath, out Exception ex)
        {
            // ex starts null. It is set only when the file read fails or an exception stops the
            // parsing.
            ex = null;

            // Collects the valid items. Rows that fail a check are left out without a message, so
            // the caller cannot tell a skipped row from a missing one.
            var monitorItems = new List<MonitorItem>();

            // Receives the read error reported by FileHelper.
            Exception msgex = null;

            try
            {
                // The CSV is loaded into an untyped DataTable. Every cell is read back with
                // ToString and parsed column by column below.
                var dt = new DataTable();
                // A false result here is the only case in which this method returns null.
                if (!FileHelper.ImportCSVFile(dt, filePath, out msgex))
                {
                    ex = msgex;
                    // A file that cannot be read returns null rather than an empty list.
                    // ImportMonitorData then reports the failure through ex.
                    return null;
                }

                // Each row is parsed on its own. Column 0 picks one of eight strategy branches,
                // and each branch repeats the same checks on columns 1 to 4 before reading its own
                // columns.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Enum.Parse accepts a name or a number, and a number does not have to be a
                    // defined value. An undefined number prints back as digits from ToString,
                    // matches no configured name, and the row is then skipped by the check below.
                    var strategyType = (StrategyType)Enum.Parse(typeof(StrategyType), dt.Rows[i][0].ToString()); ;

                    // A row whose strategy type is not in the configured list is skipped without a
                    // message. A name that is not a StrategyType at all makes Enum.Parse throw,
                    // which ends the whole import at that row.
                    if (secuUserTypeList.FirstOrDefault(m => m == strategyType.ToString()) == null)
                        continue;

                    //固定时间策略触发
                    if (strategyType == StrategyType.TimeAdvancedStrategy)
                    {
                        // Time strategy layout: 0 type, 1 code, 2 name, 3 exchange type, 4 split
                        // type, 5 status, 6 time of day, 7 buy/sell plus entrust type, 8 price
                        // type, 9 price or offset, 10 amount type, 11 amount or balance. The
                        // export header for this type has the same twelve columns.
                        var monitorItem = new MonitorItem();

                        monitorItem.StrategyType = strategyType.GetDescription();

                        // An empty code cell drops the row.
                        if (!string.IsNullOrEmpty(dt.Rows[i][1].ToString()) && !string.IsNullOrEmpty(dt.Rows[i][1].ToString()))
                        {
                            // Codes are padded to six digits, so "1" becomes "000001". This
                            // restores leading zeros that a spreadsheet may have dropped from the
                            // CSV.
                            var stockCode = dt.Rows[i][1].ToString().PadLeft(6, '0');
                            monitorItem.StockCode = stockCode;
                            monitorItem.StockName = dt.Rows[i][2].ToString();

                            var exchangeType = dt.Rows[i][3].ToString();
                            if (!string.IsNullOrEmpty(exchangeType))
                            {
                                // The exchange type from the file becomes the monitor's market
                                // code. ImportMonitorData may later replace it with the quote's
                                // market code.
                                monitorItem.MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(exchangeType);

                                // int.Parse throws on a non-numeric cell, and that ends the
                                // import. A numeric value that is not a defined SplitTypeEnum
                                // value only drops this row.
                                if (Enum.IsDefined(typeof(SplitTypeEnum), int.Parse(dt.Rows[i][4].ToString())))
                                {
                                    // Enum.Parse on the same numeric text gives the value that
                                    // IsDefined just checked. Example: "0" passes only if 0 is a
                                    // SplitTypeEnum value.
                                    monitorItem.SplitType = (SplitTypeEnum)Enum.Parse(typeof(SplitTypeEnum), dt.Rows[i][4].ToString());

                                    // Column 5, the exported monitor status, is never read. Every
                                    // imported monitor starts disabled whatever the file says.
                                    monitorItem.MonitorStatus = MonitorStatus.Disabled;

                                    var timeAdvancedStrategy = new TimeAdvancedStrategy();
                                    // An empty time cell drops the row.
                                    if (!string.IsNullOrEmpty(dt.Rows[i][6].ToString()))
                                    {
                                        // The file holds only a time of day. It is pinned to
                                        // today, so "09:35:00" becomes today at 09:35. A time
                                        // already past today is still accepted as is.
                                        var triggerTime = string.Format("{0} {1}", DateTime.Today.ToString("yyyy-MM-dd"), dt.Rows[i][6].ToString());
                                        // DateTime.Parse reads the joined date and time with the
                                        // current culture.
                                        timeAdvancedStrategy.TriggerTime = DateTime.Parse(triggerTime);
                                        timeAdvancedStrategy.ExchangeType = dt.Rows[i][3].ToString();
                                        // The stock type is worked out from the padded code and
                                        // the file's exchange type. Update and ImportMonitorData
                                        // overwrite it only when it is empty.
                                        timeAdvancedStrategy.StockType = TradeHelperBase.GetStockType(monitorItem.StockCode, timeAdvancedStrategy.ExchangeType);
                                        monitorItem.Strategy = timeAdvancedStrategy;

                                        var triggerAction = new TriggerAction();
                                        var monitorType = new MonitorType();
                                        // Column 7 holds two characters: the buy/sell flag first,
                                        // then the entrust type. For example, "20" means a normal
                                        // sell. A cell shorter than two characters throws and ends
                                        // the import.
                                        monitorType.EntrustBS = Convert.ToChar(dt.Rows[i][7].ToString().Substring(0, 1));
                                        // The second character is the entrust type, for example
                                        // '0' for normal or '9' for credit in
                                        // GetEntrustDescription's table.
                                        monitorType.EntrustType = Convert.ToChar(dt.Rows[i][7].ToString().Substring(1, 1));
                                        // The pair is looked up in GetEntrustDescription's table
                                        // of eight known combinations.
                                        monitorType.Description = GetEntrustDescription(monitorType.EntrustBS, monitorType.EntrustType);
                                        // An unknown buy/sell and type pair gives a null
                                        // description, and the row is dropped.
                                        if (!string.IsNullOrEmpty(monitorType.Description))
                                        {
                                            triggerAction.MonitorType = monitorType;

                                            // The price type is checked against EntrustPriceType
                                            // before the price column is read, so the price cell
                                            // is read one way or the other depending on it.
                                            if (Enum.IsDefined(typeof(EntrustPriceType), int.Parse(dt.Rows[i][8].ToString())))
                                            {
                                                triggerAction.EntrustPriceType = (EntrustPriceType)Enum.Parse(typeof(EntrustPriceType), dt.Rows[i][8].ToString());

                                                if (triggerAction.EntrustPriceType == EntrustPriceType.FixedPrice)
                                                {
                                                    // A fixed price must be a number. "--" here throws
                                                    // and ends the import, because the "--" shortcut
                                                    // applies only to offsets.
                                                    triggerAction.EntrustPrice = double.Parse(dt.Rows[i][9].ToString());
                                                }
                                                else
                                                {
                                                    // "--" in the price column means an offset of 0. Any
                                                    // other non-numeric text throws.
                                                    triggerAction.EntrustPriceOffset = dt.Rows[i][9].ToString() == "--" ? 0 : int.Parse(dt.Rows[i][9].ToString());
                                                }
                                                // An amount type that is numeric but undefined drops
                                                // the row. A non-numeric amount type throws and ends
                                                // the import.
                                                if (Enum.IsDefined(typeof(EntrustAmountType), int.Parse(dt.Rows[i][10].ToString())))
                                                {
                                                    triggerAction.EntrustAmountType = (EntrustAmountType)Enum.Parse(typeof(EntrustAmountType), dt.Rows[i][10].ToString());

                                                    // Only fixed amount and fixed balance can be
                                                    // imported. Rows with any other amount type are
                                                    // dropped without a message.
                                                    if (triggerAction.EntrustAmountType == EntrustAmountType.FixedAmount || triggerAction.EntrustAmountType == EntrustAmountType.FixedBalance)
                                                    {
                                                        if (triggerAction.EntrustAmountType == EntrustAmountType.FixedAmount)
                                                        {
                                                            // Share amounts must be whole numbers. A cell like
                                                            // "100.5" throws in int.Parse and ends the import at
                                                            // this row.
                                                            triggerAction.EntrustAmount = int.Parse(dt.Rows[i][11].ToString());
                                                        }
                                                        else
                                                        {
                                                            // A balance may have decimals, so it is read with
                                                            // double.Parse.
                                                            triggerAction.EntrustBalance = double.Parse(dt.Rows[i][11].ToString());
                                                        }

                                                        monitorItem.TriggerAction = triggerAction;

                                                        // Every imported item starts checked, so an export
                                                        // right after the import includes it without
                                                        // reselecting.
                                                        monitorItem.IsChecked = true;

                                                        //港股数据处理
                                                        monitorItem.IsHKCode = false;

                                                        // CreateDate is today as an int in yyyyMMdd form.
                                                        // Update compares it with today to clean up
                                                        // completed monitors from earlier days.
                                                        monitorItem.CreateDate = int.Parse(DateTime.Today.ToString("yyyyMMdd"));

                                                        monitorItems.Add(monitorItem);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //价格策略触发
                    else if (strategyType == StrategyType.PriceAdvancedStrategy)
                    {
                        // Price strategy layout after the shared columns 0 to 5: 6 trigger
                        // handicap, 7 trigger operator, 8 trigger price, 9 buy/sell plus entrust
                        // type, 10 price type, 11 price or offset, 12 amount type, 13 amount or
                        // balance. The export header for this type lists fourteen columns.
                        var monitorItem = new MonitorItem();

                        monitorItem.StrategyType = strategyType.GetDescription();

                        if (!string.IsNullOrEmpty(dt.Rows[i][1].ToString()) && !string.IsNullOrEmpty(dt.Rows[i][1].ToString()))
                        {
                            var stockCode = dt.Rows[i][1].ToString().PadLeft(6, '0');
                            monitorItem.StockCode = stockCode;
                            monitorItem.StockName = dt.Rows[i][2].ToString();

                            var exchangeType = dt.Rows[i][3].ToString();
                            if (!string.IsNullOrEmpty(exchangeType))
                            {
                                monitorItem.MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(exchangeType);

                                if (Enum.IsDefined(typeof(SplitTypeEnum), int.Parse(dt.Rows[i][4].ToString())))
                                {
                                    monitorItem.SplitType = (SplitTypeEnum)Enum.Parse(typeof(SplitTypeEnum), dt.Rows[i][4].ToString());

                                    monitorItem.MonitorStatus = MonitorStatus.Disabled;

                                    var priceAdvancedStrategy = new PriceAdvancedStrategy();
                                    // Columns 6 to 8 are the handicap, the operator and the
                                    // trigger price. Both enums must be defined values, or the row
                                    // is dropped.
                                    if (Enum.IsDefined(typeof(TriggerHandicap), int.Parse(dt.Rows[i][6].ToString())))
                                    {
                                        priceAdvancedStrategy.TriggerHandicap = (TriggerHandicap)Enum.Parse(typeof(TriggerHandicap), dt.Rows[i][6].ToString());
                                        if (Enum.IsDefined(typeof(TriggerOperator), int.Parse(dt.Rows[i][7].ToString())))
                                        {
                                            priceAdvancedStrategy.TriggerOperator = (TriggerOperator)Enum.Parse(typeof(TriggerOperator), dt.Rows[i][7].ToString());

                                            // The trigger price must be a number; an empty cell
                                            // throws and ends the import.
                                            priceAdvancedStrategy.TriggerPrice = double.Parse(dt.Rows[i][8].ToString());

                                            // The strategy keeps the exchange type text exactly as
                                            // in the file, while the monitor holds the market code
                                            // derived from it.
                                            priceAdvancedStrategy.ExchangeType = dt.Rows[i][3].ToString();
                                            priceAdvancedStrategy.StockType = TradeHelperBase.GetStockType(monitorItem.StockCode, priceAdvancedStrategy.ExchangeType);
                                            monitorItem.Strategy = priceAdvancedStrategy;

                                            var triggerAction = new TriggerAction();
                                            var monitorType = new MonitorType();
                                            // Column 9 holds the buy/sell flag first and the
                                            // entrust type second, as in the time strategy's
                                            // column 7.
                                            monitorType.EntrustBS = Convert.ToChar(dt.Rows[i][9].ToString().Substring(0, 1));
                                            monitorType.EntrustType = Convert.ToChar(dt.Rows[i][9].ToString().Substring(1, 1));
                                            monitorType.Description = GetEntrustDescription(monitorType.EntrustBS, monitorType.EntrustType);
                                            if (!string.IsNullOrEmpty(monitorType.Description))
                                            {
                                                triggerAction.MonitorType = monitorType;

                                                // Same price-type check as the other strategies,
                                                // shifted to column 10.
                                                if (Enum.IsDefined(typeof(EntrustPriceType), int.Parse(dt.Rows[i][10].ToString())))
                                                {
                                                    triggerAction.EntrustPriceType = (EntrustPriceType)Enum.Parse(typeof(EntrustPriceType), dt.Rows[i][10].ToString());

                                                    if (triggerAction.EntrustPriceType == EntrustPriceType.FixedPrice)
                                                    {
                                                        triggerAction.EntrustPrice = double.Parse(dt.Rows[i][11].ToString());
                                                    }
                                                    else
                                                    {
                                                        triggerAction.EntrustPriceOffset = dt.Rows[i][11].ToString() == "--" ? 0 : int.Parse(dt.Rows[i][11].ToString());
                                                    }

                                                    // Amount type is column 12, and the amount or
                                                    // balance is column 13.
                                                    if (Enum.IsDefined(typeof(EntrustAmountType), int.Parse(dt.Rows[i][12].ToString())))
                                                    {
                                                        triggerAction.EntrustAmountType = (EntrustAmountType)Enum.Parse(typeof(EntrustAmountType), dt.Rows[i][12].ToString());

                                                        if (triggerAction.EntrustAmountType == EntrustAmountType.FixedAmount || triggerAction.EntrustAmountType == EntrustAmountType.FixedBalance)
                                                        {
                                                            if (triggerAction.EntrustAmountType == EntrustAmountType.FixedAmount)
                                                            {
                                                                triggerAction.EntrustAmount = int.Parse(dt.Rows[i][13].ToString());
                                                            }
                                                            else
                                                            {
                                                                triggerAction.EntrustBalance = double.Parse(dt.Rows[i][13].ToString());
                                                            }

                                                            monitorItem.TriggerAction = triggerAction;

                                                            monitorItem.IsChecked = true;

                                                            //港股数据处理
                                                            monitorItem.IsHKCode = false;

                                                            monitorItem.CreateDate = int.Parse(DateTime.Today.ToString("yyyyMMdd"));

                                                            monitorItems.Add(monitorItem);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //动态止盈策略触发
                    else if (strategyType == StrategyType.MovingStopProfitStrategy)
                    {
                        // Moving stop layout after columns 0 to 5: 6 open time, 7 drawdown type, 8
                        // drawdown value, 9 cost flag, 10 cost price, 11 max loss ratio, 12 min
                        // profit ratio, 13 amount flag, 14 period, 15 minute count, 16 amount
                        // increment, 17 buy/sell plus entrust type, 18 price type, 19 price or
                        // offset, 20 amount type, 21 amount or balance.
                        var monitorItem = new MonitorItem();

                        monitorItem.StrategyType = strategyType.GetDescription();

                        if (!string.IsNullOrEmpty(dt.Rows[i][1].ToString()) && !string.IsNullOrEmpty(dt.Rows[i][1].ToString()))
                        {
                            var stockCode = dt.Rows[i][1].ToString().PadLeft(6, '0');
                            monitorItem.StockCode = stockCode;
                            monitorItem.StockName = dt.Rows[i][2].ToString();

                            var exchangeType = dt.Rows[i][3].ToString();
                            if (!string.IsNullOrEmpty(exchangeType))
                            {
                                monitorItem.MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(exchangeType);

                                if (Enum.IsDefined(typeof(SplitTypeEnum), int.Parse(dt.Rows[i][4].ToString())))
                                {
                                    monitorItem.SplitType = (SplitTypeEnum)Enum.Parse(typeof(SplitTypeEnum), dt.Rows[i][4].ToString());

                                    monitorItem.MonitorStatus = MonitorStatus.Disabled;

                                    var movingStopProfitStrategy = new MovingStopProfitStrategy();

                                    // OpenTime is parsed as a full date and time, matching the
                                    // "yyyy-MM-dd HH:mm:ss" text written on export. It is not
                                    // pinned to today.
                                    movingStopProfitStrategy.OpenTime = DateTime.Parse(dt.Rows[i][6].ToString());
                                    // A drawdown type that is numeric but undefined drops the row.
                                    if (Enum.IsDefined(typeof(DrawdownType), int.Parse(dt.Rows[i][7].ToString())))
                                    {
                                        movingStopProfitStrategy.DrawdownType = (DrawdownType)Enum.Parse(typeof(DrawdownType), dt.Rows[i][7].ToString());
                                        // Column 8 holds either an absolute drawdown or a
                                        // percentage, depending on DrawdownType.
                                        if (movingStopProfitStrategy.DrawdownType == DrawdownType.Number)
                                        {
                                            movingStopProfitStrategy.MaxDrawdown = double.Parse(dt.Rows[i][8].ToString());
                                        }
                                        else
                                        {
                                            movingStopProfitStrategy.MaxDrawdownPct = double.Parse(dt.Rows[i][8].ToString());
                                        }

                                        // Only the exact text "是" turns the option on. Anything
                                        // else, including "Y" or "1", leaves it off and the cost
                                        // columns are not read.
                                        movingStopProfitStrategy.EnableCostPrice = dt.Rows[i][9].ToString() == "是";
                                        if (movingStopProfitStrategy.EnableCostPrice)
                                        {
                                            // The three cost fields are all required once the flag
                                            // is "是". An empty or non-numeric cell throws and ends
                                            // the import.
                                            movingStopProfitStrategy.CostPrice = double.Parse(dt.Rows[i][10].ToString());
                                            movingStopProfitStrategy.MaxLossRatio = double.Parse(dt.Rows[i][11].ToString());
                                            movingStopProfitStrategy.MinProfitRatio = double.Parse(dt.Rows[i][12].ToString());
                                        }

                                        // Columns 14 to 16 are read only when the amount option is
                                        // "是". The period is parsed by enum name, not by number.
                                        movingStopProfitStrategy.EnableAmount = dt.Rows[i][13].ToString() == "是";
                                        if (movingStopProfitStrategy.EnableAmount)
                                        {
                                            // Example: whatever name the export wrote for Period
                                            // parses straight back here, while a name that
                                            // KLinePeriod does not have throws.
                                            movingStopProfitStrategy.Period = (KLinePeriod)Enum.Parse(typeof(KLinePeriod), dt.Rows[i][14].ToString());
                                            // The minute count and the amount increment must be
                                            // whole numbers.
                                            movingStopProfitStrategy.AmountCount = int.Parse(dt.Rows[i][15].ToString());
                                            movingStopProfitStrategy.Amount = int.Parse(dt.Rows[i][16].ToString());
                                        }

                                        // ExchangeType is not set from column 3 for this strategy,
                                        // so StockType is worked out from the strategy's existing
                                        // ExchangeType value.
                                        movingStopProfitStrategy.StockType = TradeHelperBase.GetStockType(monitorItem.StockCode, movingStopProfitStrategy.ExchangeType);
                                        monitorItem.Strategy = movingStopProfitStrategy;

                                        var triggerAction = new TriggerAction();
                                        var monitorType = new MonitorType();
                                        // Only the first character is read before the sell check.
                                        // The entrust type character is read only for sell rows.
                                        monitorType.EntrustBS = Convert.ToChar(dt.Rows[i][17].ToString().Substring(0, 1));

                                        // Only sell ('2') is accepted for this strategy. Rows with
                                        // any other buy/sell flag are dropped without a message.
                                        if (monitorType.EntrustBS == '2')
                                        {
                                            // The second character is read only after the sell
                                            // check has passed.
                                            monitorType.EntrustType = Convert.ToChar(dt.Rows[i][17].ToString().Substring(1, 1));
                                            monitorType.Description = GetEntrustDescription(monitorType.EntrustBS, monitorType.EntrustType);
                                            if (!string.IsNullOrEmpty(monitorType.Description))
                                            {
                                                triggerAction.MonitorType = monitorType;

                                                // The price type is column 18 for this strategy.
                                                if (Enum.IsDefined(typeof(EntrustPriceType), int.Parse(dt.Rows[i][18].ToString())))
                                                {
                                                    triggerAction.EntrustPriceType = (EntrustPriceType)Enum.Parse(typeof(EntrustPriceType), dt.Rows[i][18].ToString());

                                                    if (triggerAction.EntrustPriceType == EntrustPriceType.FixedPrice)
                                                    {
                                                        triggerAction.EntrustPrice = double.Parse(dt.Rows[i][19].ToString());
                                                    }
                                                    else
                                                    {
                                                        triggerAction.EntrustPriceOffset = dt.Rows[i][19].ToString() == "--" ? 0 : int.Parse(dt.Rows[i][19].ToString());
                                                    }

                                                    if (Enum.IsDefined(typeof(EntrustAmountType), int.Parse(dt.Rows[i][20].ToString())))
                                                    {
                                                        triggerAction.EntrustAmountType = (EntrustAmountType)Enum.Parse(typeof(EntrustAmountType), dt.Rows[i][20].ToString());

                                                        if (triggerAction.EntrustAmountType == EntrustAmountType.FixedAmount || triggerAction.EntrustAmountType == EntrustAmountType.FixedBalance)
                                                        {
                                                            if (triggerAction.EntrustAmountType == EntrustAmountType.FixedAmount)
                                                            {
                                                                triggerAction.EntrustAmount = int.Parse(dt.Rows[i][21].ToString());
                                                            }
                                                            else
                                                            {
                                                                triggerAction.EntrustBalance = double.Parse(dt.Rows[i][21].ToString());
                                                            }

                                                            monitorItem.TriggerAction = triggerAction;

                                                            monitorItem.IsChecked = true;

                                                            //港股数据处理
                                                            monitorItem.IsHKCode = false;

                                                            monitorItem.CreateDate = int.Parse(DateTime.Today.ToString("yyyyMMdd"));

                                                            monitorItems.Add(monitorItem);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //涨跌幅策略触发
                    else if (strategyType == StrategyType.ChangePctStrategy)
                    {
                        // Change percent layout after columns 0 to 5: 6 start time, 7 end time, 8
                        // change percent flag, 9 mode flag, 10 and 11 single operator and percent,
                        // 12 to 15 the two multi operators and percents, 16 and 17 the limit-up
                        // and limit-down flags, 18 buy/sell plus entrust type, 19 price type, 20
                        // price or offset, 21 amount type, 22 amount or balance.
                        var monitorItem = new MonitorItem();

                        monitorItem.StrategyType = strategyType.GetDescription();

                        if (!string.IsNullOrEmpty(dt.Rows[i][1].ToString()) && !string.IsNullOrEmpty(dt.Rows[i][1].ToString()))
                        {
                            var stockCode = dt.Rows[i][1].ToString().PadLeft(6, '0');
                            monitorItem.StockCode = stockCode;
                            monitorItem.StockName = dt.Rows[i][2].ToString();

                            var exchangeType = dt.Rows[i][3].ToString();
                            if (!string.IsNullOrEmpty(exchangeType))
                            {
                                monitorItem.MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(exchangeType);

                                if (Enum.IsDefined(typeof(SplitTypeEnum), int.Parse(dt.Rows[i][4].ToString())))
                                {
                                    monitorItem.SplitType = (SplitTypeEnum)Enum.Parse(typeof(SplitTypeEnum), dt.Rows[i][4].ToString());

                                    monitorItem.MonitorStatus = MonitorStatus.Disabled;

                                    var changePctStrategy = new ChangePctStrategy();

                                    // Both the start and end time cells must be filled. Each is
                                    // pinned to today, like the time strategy.
                                    if (!string.IsNullOrEmpty(dt.Rows[i][6].ToString()) && !string.IsNullOrEmpty(dt.Rows[i][7].ToString()))
                                    {
                                        var startTime = string.Format("{0} {1}", DateTime.Today.ToString("yyyy-MM-dd"), dt.Rows[i][6].ToString());
                                        // The start and end times are parsed the same way, with
                                        // the current culture.
                                        changePctStrategy.StartTime = DateTime.Parse(startTime);

                                        var endTime = string.Format("{0} {1}", DateTime.Today.ToString("yyyy-MM-dd"), dt.Rows[i][7].ToString());
                                        changePctStrategy.EndTime = DateTime.Parse(endTime);

                                        // Only the exact text "是" sets the flag.
                                        changePctStrategy.IsChangePct = dt.Rows[i][8].ToString() == "是";

                                        var multi = dt.Rows[i][9].ToString() == "是";

                                        // Column 9 chooses single or multi mode, and exactly one
                                        // of the two flags ends up true. Only the columns for the
                                        // chosen mode are read.
                                        changePctStrategy.IsSingleValid = !multi;
                                        if (changePctStrategy.IsSingleValid)
                                        {
                                            // An undefined operator skips the whole row via
                                            // continue.
                                            if (!Enum.IsDefined(typeof(TriggerOperator), int.Parse(dt.Rows[i][10].ToString())))
                                                continue;
                                            changePctStrategy.TriggerOperator = (TriggerOperator)Enum.Parse(typeof(TriggerOperator), dt.Rows[i][10].ToString());
                                            // The single-mode percent is read as a double, for
                                            // example "2.5".
                                            changePctStrategy.ChangePct = double.Parse(dt.Rows[i][11].ToString());
                                        }

                                        changePctStrategy.IsMultiValid = multi;
                                        if (changePctStrategy.IsMultiValid)
                                        {
                                            if (!Enum.IsDefined(typeof(TriggerOperator), int.Parse(dt.Rows[i][12].ToString())))
                                                continue;
                                            // The first multi-mode operator and percent come from
                                            // columns 12 and 13.
                                            changePctStrategy.MultiOneTriggerOperator = (TriggerOperator)Enum.Parse(typeof(TriggerOperator), dt.Rows[i][12].ToString());
                                            changePctStrategy.MultiOneChangePct = double.Parse(dt.Rows[i][13].ToString());

                                            if (!Enum.IsDefined(typeof(TriggerOperator), int.Parse(dt.Rows[i][14].ToString())))
                                                continue;
                                            // The second multi-mode operator and percent come from
                                            // columns 14 and 15.
                                            changePctStrategy.MultiTwoTriggerOperator = (TriggerOperator)Enum.Parse(typeof(TriggerOperator), dt.Rows[i][14].ToString());
                                            changePctStrategy.MultiTwoChangePct = double.Parse(dt.Rows[i][15].ToString());
                                        }

                                        // Only "是" turns each price-limit flag on.
                                        changePctStrategy.IsUpPrice = dt.Rows[i][16].ToString() == "是";
                                        changePctStrategy.IsDownPrice = dt.Rows[i][17].ToString() == "是";

                                        // As with the moving stop strategy, ExchangeType is not
                                        // copied from column 3 here before StockType is worked
                                        // out.
                                        changePctStrategy.StockType = TradeHelperBase.GetStockType(monitorItem.StockCode, changePctStrategy.ExchangeType);
                                        monitorItem.Strategy = changePctStrategy;

                                        var triggerAction = new TriggerAction();
                                        var monitorType = new MonitorType();
                                        // The buy/sell plus entrust type cell is column 18 for
                                        // this strategy.
                                        monitorType.EntrustBS = Convert.ToChar(dt.Rows[i][18].ToString().Substring(0, 1));
                                        monitorType.EntrustType = Convert.ToChar(dt.Rows[i][18].ToString().Substring(1, 1));
                                        monitorType.Description = GetEntrustDescription(monitorType.EntrustBS, monitorType.EntrustType);
                                        if (!string.IsNullOrEmpty(monitorType.Description))
                                        {
                                            triggerAction.MonitorType = monitorType;

                                            // The price type is column 19, and the price or offset
                                            // is column 20.
                                            if (Enum.IsDefined(typeof(EntrustPriceType), int.Parse(dt.Rows[i][19].ToString())))
                                            {
                                                triggerAction.EntrustPriceType = (EntrustPriceType)Enum.Parse(typeof(EntrustPriceType), dt.Rows[i][19].ToString());

                                                if (triggerAction.EntrustPriceType == EntrustPriceType.FixedPrice)
                                                {
                                                    triggerAction.EntrustPrice = double.Parse(dt.Rows[i][20].ToString());
                                                }
                                                else
                                                {
                                                    triggerAction.EntrustPriceOffset = dt.Rows[i][20].ToString() == "--" ? 0 : int.Parse(dt.Rows[i][20].ToString());
                                                }

                                                if (Enum.IsDefined(typeof(EntrustAmountType), int.Parse(dt.Rows[i][21].ToString())))
                                                {
                                                    triggerAction.EntrustAmountType = (EntrustAmountType)Enum.Parse(typeof(EntrustAmountType), dt.Rows[i][21].ToString());

                                                    if (triggerAction.EntrustAmountType == EntrustAmountType.FixedAmount || triggerAction.EntrustAmountType == EntrustAmountType.FixedBalance)
                                                    {
                                                        if (triggerAction.EntrustAmountType == EntrustAmountType.FixedAmount)
                                                        {
                                                            triggerAction.EntrustAmount = int.Parse(dt.Rows[i][22].ToString());
                                                        }
                                                        else
                                                        {
                                                            triggerAction.EntrustBalance = double.Parse(dt.Rows[i][22].ToString());
                                                        }

                                                        monitorItem.TriggerAction = triggerAction;

                                                        monitorItem.IsChecked = true;

                                                        //港股数据处理
                                                        monitorItem.IsHKCode = false;

                                                        monitorItem.CreateDate = int.Parse(DateTime.Today.ToString("yyyyMMdd"));

                                                        monitorItems.Add(monitorItem);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //均线策略触发
                    else if (strategyType == StrategyType.MAStrategy)
                    {
                        // MA strategy layout after columns 0 to 5: 6 MA type, 7 offset direction,
                        // 8 offset rate, 9 buy/sell plus entrust type, 10 price type, 11 price or
                        // offset, 12 amount type, 13 amount or balance.
                        var monitorItem = new MonitorItem();

                        monitorItem.StrategyType = strategyType.GetDescription();

                        if (!string.IsNullOrEmpty(dt.Rows[i][1].ToString()) && !string.IsNullOrEmpty(dt.Rows[i][1].ToString()))
                        {
                            var stockCode = dt.Rows[i][1].ToString().PadLeft(6, '0');
                            monitorItem.StockCode = stockCode;
                            monitorItem.StockName = dt.Rows[i][2].ToString();

                            var exchangeType = dt.Rows[i][3].ToString();
                            if (!string.IsNullOrEmpty(exchangeType))
                            {
                                monitorItem.MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(exchangeType);

                                if (Enum.IsDefined(typeof(SplitTypeEnum), int.Parse(dt.Rows[i][4].ToString())))
                                {
                                    monitorItem.SplitType = (SplitTypeEnum)Enum.Parse(typeof(SplitTypeEnum), dt.Rows[i][4].ToString());

                                    monitorItem.MonitorStatus = MonitorStatus.Disabled;

                                    var mAStrategy = new MAStrategy();

                                    // Column 6 goes through int.Parse first, so only a numeric MA
                                    // type value passes this check.
                                    if (Enum.IsDefined(typeof(MAType), int.Parse(dt.Rows[i][6].ToString())))
                                    {
                                        mAStrategy.MAType = (MAType)Enum.Parse(typeof(MAType), dt.Rows[i][6].ToString());

                                        // The offset direction must also be a defined numeric
                                        // value, or the row is dropped.
                                        if (Enum.IsDefined(typeof(OffsetDirection), int.Parse(dt.Rows[i][7].ToString())))
                                        {
                                            mAStrategy.OffsetDirection = (OffsetDirection)Enum.Parse(typeof(OffsetDirection), dt.Rows[i][7].ToString());

                                            // The offset rate is read as a plain number. The
                                            // export header labels it as a percentage.
                                            mAStrategy.OffsetRate = double.Parse(dt.Rows[i][8].ToString());

                                            mAStrategy.ExchangeType = dt.Rows[i][3].ToString();
                                            mAStrategy.StockType = TradeHelperBase.GetStockType(monitorItem.StockCode, mAStrategy.ExchangeType);
                                            monitorItem.Strategy = mAStrategy;

                                            var triggerAction = new TriggerAction();
                                            var monitorType = new MonitorType();
                                            // Column 9 carries the buy/sell and entrust type pair
                                            // for this strategy.
                                            monitorType.EntrustBS = Convert.ToChar(dt.Rows[i][9].ToString().Substring(0, 1));
                                            monitorType.EntrustType = Convert.ToChar(dt.Rows[i][9].ToString().Substring(1, 1));
                                            monitorType.Description = GetEntrustDescription(monitorType.EntrustBS, monitorType.EntrustType);
                                            if (!string.IsNullOrEmpty(monitorType.Description))
                                            {
                                                triggerAction.MonitorType = monitorType;

                                                if (Enum.IsDefined(typeof(EntrustPriceType), int.Parse(dt.Rows[i][10].ToString())))
                                                {
                                                    triggerAction.EntrustPriceType = (EntrustPriceType)Enum.Parse(typeof(EntrustPriceType), dt.Rows[i][10].ToString());

                                                    if (triggerAction.EntrustPriceType == EntrustPriceType.FixedPrice)
                                                    {
                                                        triggerAction.EntrustPrice = double.Parse(dt.Rows[i][11].ToString());
                                                    }
                                                    else
                                                    {
                                                        triggerAction.EntrustPriceOffset = dt.Rows[i][11].ToString() == "--" ? 0 : int.Parse(dt.Rows[i][11].ToString());
                                                    }

                                                    if (Enum.IsDefined(typeof(EntrustAmountType), int.Parse(dt.Rows[i][12].ToString())))
                                                    {
                                                        triggerAction.EntrustAmountType = (EntrustAmountType)Enum.Parse(typeof(EntrustAmountType), dt.Rows[i][12].ToString());

                                                        if (triggerAction.EntrustAmountType == EntrustAmountType.FixedAmount || triggerAction.EntrustAmountType == EntrustAmountType.FixedBalance)
                                                        {
                                                            if (triggerAction.EntrustAmountType == EntrustAmountType.FixedAmount)
                                                            {
                                                                triggerAction.EntrustAmount = int.Parse(dt.Rows[i][13].ToString());
                                                            }
                                                            else
                                                            {
                                                                triggerAction.EntrustBalance = double.Parse(dt.Rows[i][13].ToString());
                                                            }

                                                            monitorItem.TriggerAction = triggerAction;

                                                            monitorItem.IsChecked = true;

                                                            //港股数据处理
                                                            monitorItem.IsHKCode = false;

                                                            monitorItem.CreateDate = int.Parse(DateTime.Today.ToString("yyyyMMdd"));

                                                            monitorItems.Add(monitorItem);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //分仓段卖出策略触发
                    else if (strategyType == StrategyType.QuantityStrategy)
                    {
                        // Quantity strategy layout after columns 0 to 5: 6 total balance, 7
                        // buy/sell plus entrust type, 8 price type, 9 price or offset, 10 amount
                        // type, 11 amount or balance.
                        var monitorItem = new MonitorItem();

                        monitorItem.StrategyType = strategyType.GetDescription();

                        if (!string.IsNullOrEmpty(dt.Rows[i][1].ToString()) && !string.IsNullOrEmpty(dt.Rows[i][1].ToString()))
                        {
                            var stockCode = dt.Rows[i][1].ToString().PadLeft(6, '0');
                            monitorItem.StockCode = stockCode;
                            monitorItem.StockName = dt.Rows[i][2].ToString();


                            var exchangeType = dt.Rows[i][3].ToString();
                            if (!string.IsNullOrEmpty(exchangeType))
                            {
                                monitorItem.MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(exchangeType);

                                if (Enum.IsDefined(typeof(SplitTypeEnum), int.Parse(dt.Rows[i][4].ToString())))
                                {
                                    monitorItem.SplitType = (SplitTypeEnum)Enum.Parse(typeof(SplitTypeEnum), dt.Rows[i][4].ToString());

                                    monitorItem.MonitorStatus = MonitorStatus.Disabled;

                                    var quantityStrategy = new QuantityStrategy();

                                    // Column 6 is the total balance. There are no trigger columns
                                    // before the buy/sell column, so the later column indexes
                                    // shift down by two compared with the price strategy.
                                    quantityStrategy.TotalBalance = double.Parse(dt.Rows[i][6].ToString());

                                    // The file's exchange type is copied to the strategy before
                                    // the stock type is worked out from it.
                                    quantityStrategy.ExchangeType = dt.Rows[i][3].ToString();
                                    quantityStrategy.StockType = TradeHelperBase.GetStockType(monitorItem.StockCode, quantityStrategy.ExchangeType);
                                    monitorItem.Strategy = quantityStrategy;

                                    var triggerAction = new TriggerAction();
                                    var monitorType = new MonitorType();
                                    // Any known buy/sell pair is accepted here; this strategy has
                                    // no sell-only check.
                                    monitorType.EntrustBS = Convert.ToChar(dt.Rows[i][7].ToString().Substring(0, 1));
                                    monitorType.EntrustType = Convert.ToChar(dt.Rows[i][7].ToString().Substring(1, 1));
                                    monitorType.Description = GetEntrustDescription(monitorType.EntrustBS, monitorType.EntrustType);
                                    if (!string.IsNullOrEmpty(monitorType.Description))
                                    {
                                        triggerAction.MonitorType = monitorType;

                                        if (Enum.IsDefined(typeof(EntrustPriceType), int.Parse(dt.Rows[i][8].ToString())))
                                        {
                                            triggerAction.EntrustPriceType = (EntrustPriceType)Enum.Parse(typeof(EntrustPriceType), dt.Rows[i][8].ToString());

                                            if (triggerAction.EntrustPriceType == EntrustPriceType.FixedPrice)
                                            {
                                                triggerAction.EntrustPrice = double.Parse(dt.Rows[i][9].ToString());
                                            }
                                            else
                                            {
                                                triggerAction.EntrustPriceOffset = dt.Rows[i][9].ToString() == "--" ? 0 : int.Parse(dt.Rows[i][9].ToString());
                                            }

                                            if (Enum.IsDefined(typeof(EntrustAmountType), int.Parse(dt.Rows[i][10].ToString())))
                                            {
                                                triggerAction.EntrustAmountType = (EntrustAmountType)Enum.Parse(typeof(EntrustAmountType), dt.Rows[i][10].ToString());

                                                if (triggerAction.EntrustAmountType == EntrustAmountType.FixedAmount || triggerAction.EntrustAmountType == EntrustAmountType.FixedBalance)
                                                {
                                                    if (triggerAction.EntrustAmountType == EntrustAmountType.FixedAmount)
                                                    {
                                                        triggerAction.EntrustAmount = int.Parse(dt.Rows[i][11].ToString());
                                                    }
                                                    else
                                                    {
                                                        triggerAction.EntrustBalance = double.Parse(dt.Rows[i][11].ToString());
                                                    }

                                                    monitorItem.TriggerAction = triggerAction;

                                                    monitorItem.IsChecked = true;

                                                    //港股数据处理
                                                    monitorItem.IsHKCode = false;

                                                    monitorItem.CreateDate = int.Parse(DateTime.Today.ToString("yyyyMMdd"));

                                                    monitorItems.Add(monitorItem);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //上破卖出策略
                    else if (strategyType == StrategyType.UpPriceSellStrategy)
                    {
                        // Up-price sell layout after columns 0 to 5: 6 amount type, 7 bid-one or
                        // offer-one amount, 8 buy/sell plus entrust type, 9 price type, 10 price
                        // or offset, 11 amount type, 12 amount or balance.
                        var monitorItem = new MonitorItem();

                        monitorItem.StrategyType = strategyType.GetDescription();

                        if (!string.IsNullOrEmpty(dt.Rows[i][1].ToString()) && !string.IsNullOrEmpty(dt.Rows[i][1].ToString()))
                        {
                            var stockCode = dt.Rows[i][1].ToString().PadLeft(6, '0');
                            monitorItem.StockCode = stockCode;
                            monitorItem.StockName = dt.Rows[i][2].ToString();


                            var exchangeType = dt.Rows[i][3].ToString();
                            if (!string.IsNullOrEmpty(exchangeType))
                            {
                                monitorItem.MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(exchangeType);

                                if (Enum.IsDefined(typeof(SplitTypeEnum), int.Parse(dt.Rows[i][4].ToString())))
                                {
                                    monitorItem.SplitType = (SplitTypeEnum)Enum.Parse(typeof(SplitTypeEnum), dt.Rows[i][4].ToString());

                                    monitorItem.MonitorStatus = MonitorStatus.Disabled;

                                    var upPriceSellStrategy = new UpPriceSellStrategy();

                                    // An undefined amount type drops the row before column 7 is
                                    // read.
                                    if (Enum.IsDefined(typeof(UpPriceSellAmountType), int.Parse(dt.Rows[i][6].ToString())))
                                    {
                                        upPriceSellStrategy.AmountType = (UpPriceSellAmountType)Enum.Parse(typeof(UpPriceSellAmountType), dt.Rows[i][6].ToString());

                                        // Column 7 goes to BidOneAmount or OfferOneAmount
                                        // depending on the amount type. The other field keeps its
                                        // default.
                                        if (upPriceSellStrategy.AmountType == UpPriceSellAmountType.BuyOneAmount)
                                        {
                                            upPriceSellStrategy.BidOneAmount = double.Parse(dt.Rows[i][7].ToString());
                                        }
                                        else
                                        {
                                            upPriceSellStrategy.OfferOneAmount = double.Parse(dt.Rows[i][7].ToString());
                                        }

                                        upPriceSellStrategy.ExchangeType = dt.Rows[i][3].ToString();
                                        upPriceSellStrategy.StockType = TradeHelperBase.GetStockType(monitorItem.StockCode, upPriceSellStrategy.ExchangeType);
                                        monitorItem.Strategy = upPriceSellStrategy;

                                        var triggerAction = new TriggerAction();
                                        var monitorType = new MonitorType();
                                        // Only the first character is read before the sell check,
                                        // as in the moving stop branch.
                                        monitorType.EntrustBS = Convert.ToChar(dt.Rows[i][8].ToString().Substring(0, 1));

                                        // Like the moving stop strategy, only sell ('2') rows are
                                        // accepted for this strategy.
                                        if (monitorType.EntrustBS == '2')
                                        {
                                            monitorType.EntrustType = Convert.ToChar(dt.Rows[i][8].ToString().Substring(1, 1));
                                            monitorType.Description = GetEntrustDescription(monitorType.EntrustBS, monitorType.EntrustType);
                                            if (!string.IsNullOrEmpty(monitorType.Description))
                                            {
                                                triggerAction.MonitorType = monitorType;

                                                if (Enum.IsDefined(typeof(EntrustPriceType), int.Parse(dt.Rows[i][9].ToString())))
                                                {
                                                    triggerAction.EntrustPriceType = (EntrustPriceType)Enum.Parse(typeof(EntrustPriceType), dt.Rows[i][9].ToString());

                                                    if (triggerAction.EntrustPriceType == EntrustPriceType.FixedPrice)
                                                    {
                                                        triggerAction.EntrustPrice = double.Parse(dt.Rows[i][10].ToString());
                                                    }
                                                    else
                                                    {
                                                        triggerAction.EntrustPriceOffset = dt.Rows[i][10].ToString() == "--" ? 0 : int.Parse(dt.Rows[i][10].ToString());
                                                    }

                                                    if (Enum.IsDefined(typeof(EntrustAmountType), int.Parse(dt.Rows[i][11].ToString())))
                                                    {
                                                        triggerAction.EntrustAmountType = (EntrustAmountType)Enum.Parse(typeof(EntrustAmountType), dt.Rows[i][11].ToString());

                                                        if (triggerAction.EntrustAmountType == EntrustAmountType.FixedAmount || triggerAction.EntrustAmountType == EntrustAmountType.FixedBalance)
                                                        {
                                                            if (triggerAction.EntrustAmountType == EntrustAmountType.FixedAmount)
                                                            {
                                                                triggerAction.EntrustAmount = int.Parse(dt.Rows[i][12].ToString());
                                                            }
                                                            else
                                                            {
                                                                triggerAction.EntrustBalance = double.Parse(dt.Rows[i][12].ToString());
                                                            }

                                                            monitorItem.TriggerAction = triggerAction;

                                                            monitorItem.IsChecked = true;

                                                            //港股数据处理
                                                            monitorItem.IsHKCode = false;

                                                            monitorItem.CreateDate = int.Parse(DateTime.Today.ToString("yyyyMMdd"));

                                                            monitorItems.Add(monitorItem);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //金额模式策略触发
                    else if (strategyType == StrategyType.AmountAdvancedStrategy)
                    {
                        // The layout matches the price strategy, with the amount handicap,
                        // operator and trigger amount in columns 6 to 8 and the order columns in 9
                        // to 13.
                        var monitorItem = new MonitorItem();

                        monitorItem.StrategyType = strategyType.GetDescription();

                        if (!string.IsNullOrEmpty(dt.Rows[i][1].ToString()) && !string.IsNullOrEmpty(dt.Rows[i][1].ToString()))
                        {
                            var stockCode = dt.Rows[i][1].ToString().PadLeft(6, '0');
                            monitorItem.StockCode = stockCode;
                            monitorItem.StockName = dt.Rows[i][2].ToString();

                            var exchangeType = dt.Rows[i][3].ToString();
                            if (!string.IsNullOrEmpty(exchangeType))
                            {
                                monitorItem.MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(exchangeType);

                                if (Enum.IsDefined(typeof(SplitTypeEnum), int.Parse(dt.Rows[i][4].ToString())))
                                {
                                    monitorItem.SplitType = (SplitTypeEnum)Enum.Parse(typeof(SplitTypeEnum), dt.Rows[i][4].ToString());

                                    monitorItem.MonitorStatus = MonitorStatus.Disabled;

                                    var amountAdvancedStrategy = new AmountAdvancedStrategy();
                                    // Columns 6 to 8 are the amount handicap, the operator and the
                                    // trigger amount. The export header labels the amount in units
                                    // of ten thousand yuan.
                                    if (Enum.IsDefined(typeof(AmountHandicap), int.Parse(dt.Rows[i][6].ToString())))
                                    {
                                        amountAdvancedStrategy.AmountHandicap = (AmountHandicap)Enum.Parse(typeof(AmountHandicap), dt.Rows[i][6].ToString());
                                        if (Enum.IsDefined(typeof(TriggerOperator), int.Parse(dt.Rows[i][7].ToString())))
                                        {
                                            amountAdvancedStrategy.TriggerOperator = (TriggerOperator)Enum.Parse(typeof(TriggerOperator), dt.Rows[i][7].ToString());

                                            // The trigger amount is stored as read, with no
                                            // scaling.
                                            amountAdvancedStrategy.TriggerAmount = double.Parse(dt.Rows[i][8].ToString());

                                            amountAdvancedStrategy.ExchangeType = dt.Rows[i][3].ToString();
                                            amountAdvancedStrategy.StockType = TradeHelperBase.GetStockType(monitorItem.StockCode, amountAdvancedStrategy.ExchangeType);
                                            monitorItem.Strategy = amountAdvancedStrategy;

                                            var triggerAction = new TriggerAction();
                                            var monitorType = new MonitorType();
                                            monitorType.EntrustBS = Convert.ToChar(dt.Rows[i][9].ToString().Substring(0, 1));
                                            monitorType.EntrustType = Convert.ToChar(dt.Rows[i][9].ToString().Substring(1, 1));
                                            monitorType.Description = GetEntrustDescription(monitorType.EntrustBS, monitorType.EntrustType);
                                            if (!string.IsNullOrEmpty(monitorType.Description))
                                            {
                                                triggerAction.MonitorType = monitorType;

                                                if (Enum.IsDefined(typeof(EntrustPriceType), int.Parse(dt.Rows[i][10].ToString())))
                                                {
                                                    triggerAction.EntrustPriceType = (EntrustPriceType)Enum.Parse(typeof(EntrustPriceType), dt.Rows[i][10].ToString());

                                                    if (triggerAction.EntrustPriceType == EntrustPriceType.FixedPrice)
                                                    {
                                                        triggerAction.EntrustPrice = double.Parse(dt.Rows[i][11].ToString());
                                                    }
                                                    else
                                                    {
                                                        triggerAction.EntrustPriceOffset = dt.Rows[i][11].ToString() == "--" ? 0 : int.Parse(dt.Rows[i][11].ToString());
                                                    }
                                                    if (Enum.IsDefined(typeof(EntrustAmountType), int.Parse(dt.Rows[i][12].ToString())))
                                                    {
                                                        triggerAction.EntrustAmountType = (EntrustAmountType)Enum.Parse(typeof(EntrustAmountType), dt.Rows[i][12].ToString());

                                                        if (triggerAction.EntrustAmountType == EntrustAmountType.FixedAmount || triggerAction.EntrustAmountType == EntrustAmountType.FixedBalance)
                                                        {
                                                            if (triggerAction.EntrustAmountType == EntrustAmountType.FixedAmount)
                                                            {
                                                                triggerAction.EntrustAmount = int.Parse(dt.Rows[i][13].ToString());
                                                            }
                                                            else
                                                            {
                                                                triggerAction.EntrustBalance = double.Parse(dt.Rows[i][13].ToString());
                                                            }

                                                            monitorItem.TriggerAction = triggerAction;

                                                            monitorItem.IsChecked = true;

                                                            //港股数据处理
                                                            monitorItem.IsHKCode = false;

                                                            monitorItem.CreateDate = int.Parse(DateTime.Today.ToString("yyyyMMdd"));

                                                            monitorItems.Add(monitorItem);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception sysEx)
            {
                // Any parse error stops the loop. The items parsed before that row are still
                // returned together with the exception, and ImportMonitorData shows both the count
                // and the message.
                ex = sysEx;
            }

            // Returns the items parsed so far. If an exception stopped the loop, ex is set as
            // well.
            return monitorItems;
        }

        /// <summary>
        /// 文件导出(分策略类型导出)
        /// </summary>
        /// <param name="monitorItems"></param>
        private void ExportToStantardAndCreditTable(List<MonitorItem> monitorItems)
        {
            // One table per strategy class, created when the first item of that class is met. A
            // table that is still null afterwards means the selection had no item of that class.
            DataTable dtFixedTime = null;//固定时间策略
            DataTable dtPriceAdvanced = null;//价格策略
            DataTable dtMovingStopProfit = null;//动态止盈
            DataTable dtChangePct = null;//波动止损
            DataTable dtMAStrategy = null;//均线策略
            DataTable dtQuantityStrategy = null;//分仓段卖出
            DataTable dtUpPriceSellStrategy = null;//上破卖出
            // The amount-mode table is built and written like the others.
            DataTable dtAmountAdvancedStrategy = null;

            // If the user cancels the folder dialog, nothing is built or written.
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            //若用户选择了合法的文件夹
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Each item is tested against every strategy class with as, and its row goes into
                // the table of the class it matches.
                foreach (var item in monitorItems)
                {
                    // Example: buy/sell '1' with entrust type '9' becomes "19", the two-character
                    // cell that ImportFile splits back into its parts.
                    var entrustType = item.TriggerAction.MonitorType.EntrustBS.ToString() + item.TriggerAction.MonitorType.EntrustType.ToString();
                    // For the time strategy, the price column carries either the fixed price or
                    // the offset, and the amount column carries either the share amount or the
                    // balance. These are the same choices ImportFile makes when it reads them
                    // back.
                    var entrustPrice = item.TriggerAction.EntrustPriceType == EntrustPriceType.FixedPrice ? item.TriggerAction.EntrustPrice : item.TriggerAction.EntrustPriceOffset;
                    // Both conditionals mix int and double, so they yield double. An offset of 3
                    // is written as 3, which int.Parse still reads on import.
                    var entrustAmount = item.TriggerAction.EntrustAmountType == EntrustAmountType.FixedAmount ? item.TriggerAction.EntrustAmount : item.TriggerAction.EntrustBalance;

                    //固定时间策略触发                    
                    var fixedTime = item.Strategy as TimeAdvancedStrategy;
                    if (fixedTime != null)
                    {
                        //创建并初始化datatable
                        if (dtFixedTime == null)
                        {
                            dtFixedTime = new DataTable();
                            // These twelve headers line up with the column indexes ImportFile
                            // reads for this type.
                            string[] columnNames = new string[] { "策略类型", "证券代码", "证券名称", "交易市场", "拆单模式", "监控状态", "触发时间", "买卖类型", "委托价格类型", "价格", "委托数量类型", "数量" };
                            foreach (var columnName in columnNames)
                            {
                                dtFixedTime.Columns.Add(columnName);
                            }
                        }

                        // Hong Kong items are left out, but the table is still created. If every
                        // item of this type is a Hong Kong item, the export reports "没有可导出" for
                        // the type instead of writing an empty file.
                        if (!item.IsHKCode)
                            dtFixedTime.Rows.Add((int)StrategyType.TimeAdvancedStrategy, item.StockCode, item.StockName, item.Strategy.ExchangeType, (int)item.SplitType, (int)item.MonitorStatus, fixedTime.TriggerTime.ToString("HH:mm:ss"), entrustType, (int)item.TriggerAction.EntrustPriceType, entrustPrice, (int)item.TriggerAction.EntrustAmountType, entrustAmount);
                    }

                    var priceAdvanced = item.Strategy as PriceAdvancedStrategy;
                    if (priceAdvanced != null)
                    {
                        if (dtPriceAdvanced == null)
                        {
                            dtPriceAdvanced = new DataTable();
                            // Fourteen headers for the price strategy, with the trigger columns at
                            // 6 to 8.
                            string[] columnNames = new string[] { "策略类型", "证券代码", "证券名称", "交易市场", "拆单模式", "监控状态", "触发条件盘口", "触发条件", "触发条件价格", "买卖类型", "委托价格类型", "价格", "委托数量类型", "数量" };
                            foreach (var columnName in columnNames)
                            {
                                dtPriceAdvanced.Columns.Add(columnName);
                            }
                        }

                        if (!item.IsHKCode)
                            dtPriceAdvanced.Rows.Add((int)StrategyType.PriceAdvancedStrategy, item.StockCode, item.StockName, item.Strategy.ExchangeType, (int)item.SplitType, (int)item.MonitorStatus, (int)priceAdvanced.TriggerHandicap, (int)priceAdvanced.TriggerOperator, priceAdvanced.TriggerPrice, entrustType, (int)item.TriggerAction.EntrustPriceType, item.TriggerAction.EntrustPrice, (int)item.TriggerAction.EntrustAmountType, item.TriggerAction.EntrustAmount);
                    }

                    var movingStopProfit = item.Strategy as MovingStopProfitStrategy;
                    if (movingStopProfit != null)
                    {
                        if (dtMovingStopProfit == null)
                        {
                            dtMovingStopProfit = new DataTable();
                            // Twenty-two headers for the moving stop strategy.
                            string[] columnNames = new string[]
                            {
                                    "策略类型","证券代码","证券名称","交易市场","拆单模式","监控状态","开始时间","最大回撤类型","最大回撤值/最大回撤比率(%)","是否有设置成本价/是否启动数量增量","成本价","最大亏损幅度(%)","满足止盈止损比例(%)","是否启动数量增量","最近N分钟","N分钟内最小数量增量","N分钟内相邻两分钟的数量增量","买卖类型","委托价格类型","价格","委托数量类型","数量"
                            };
                            foreach (var columnName in columnNames)
                            {
                                dtMovingStopProfit.Columns.Add(columnName);
                            }
                        }

                        if (!item.IsHKCode)
                        {
                            // The single value column holds either the fixed drawdown or the
                            // percentage, depending on DrawdownType. This mirrors column 8 on
                            // import.
                            var valueChangePct = movingStopProfit.DrawdownType == DrawdownType.Number ? movingStopProfit.MaxDrawdown : movingStopProfit.MaxDrawdownPct;

                            // OpenTime is written with its date, and the period is written by enum
                            // name, so ImportFile's DateTime.Parse and Enum.Parse can read them
                            // back.
                            dtMovingStopProfit.Rows.Add((int)StrategyType.MovingStopProfitStrategy, item.StockCode, item.StockName, item.Strategy.ExchangeType, (int)item.SplitType, (int)item.MonitorStatus
                                , movingStopProfit.OpenTime.ToString("yyyy-MM-dd HH:mm:ss"), (int)movingStopProfit.DrawdownType, valueChangePct, movingStopProfit.EnableCostPrice ? "是" : "否", movingStopProfit.CostPrice, movingStopProfit.MaxLossRatio, movingStopProfit.MinProfitRatio, movingStopProfit.EnableAmount ? "是" : "否", movingStopProfit.Period, movingStopProfit.AmountCount, movingStopProfit.Amount, entrustType, (int)item.TriggerAction.EntrustPriceType, item.TriggerAction.EntrustPrice, (int)item.TriggerAction.EntrustAmountType, item.TriggerAction.EntrustAmount);
                        }
                    }

                    var changePct = item.Strategy as ChangePctStrategy;
                    if (changePct != null)
                    {
                        if (dtChangePct == null)
                        {
                            dtChangePct = new DataTable();
                            string[] columnNames = new string[]
                            {
                                "策略类型","证券代码","证券名称","交易市场","拆单模式","监控状态","开始时间","结束时间","IsChangePct","多股合一","触发条件","涨跌幅(%)","是否启用多股合一值1","多股涨跌幅1[判断方式]","多股涨跌幅1(%)","多股涨跌幅2[判断方式]","多股涨跌幅(%)","是否涨停价卖出","是否跌停价割肉","买卖类型","委托价格类型","价格","委托数量类型","数量"
                            };
                            foreach (var columnName in columnNames)
                            {
                                dtChangePct.Columns.Add(columnName);
                            }
                        }

                        if (!item.IsHKCode)
                        {
                            // Times are written as HH:mm:ss only. Import pins them to the day the
                            // file is imported.
                            dtChangePct.Rows.Add((int)StrategyType.ChangePctStrategy, item.StockCode, item.StockName, item.Strategy.ExchangeType, (int)item.SplitType, (int)item.MonitorStatus, changePct.StartTime.ToString("HH:mm:ss"), changePct.EndTime.ToString("HH:mm:ss"), changePct.IsChangePct ? "是" : "否", changePct.IsSingleValid ? "是" : "否", (int)changePct.TriggerOperator, changePct.ChangePct, changePct.IsMultiValid ? "是" : "否", (int)changePct.MultiOneTriggerOperator, changePct.MultiOneChangePct, (int)changePct.MultiTwoTriggerOperator, changePct.MultiTwoChangePct, changePct.IsUpPrice ? "是" : "否", changePct.IsDownPrice ? "是" : "否", entrustType, (int)item.TriggerAction.EntrustPriceType, item.TriggerAction.EntrustPrice, (int)item.TriggerAction.EntrustAmountType, item.TriggerAction.EntrustAmount);
                        }
                    }


                    var maStrategy = item.Strategy as MAStrategy;
                    if (maStrategy != null)
                    {
                        if (dtMAStrategy == null)
                        {
                            dtMAStrategy = new DataTable();
                            string[] columnNames = new string[]
                            {
                                "策略类型","证券代码","证券名称","交易市场","拆单模式","监控状态","周期","方向","幅度(%)","买卖类型","委托价格类型","价格","委托数量类型","数量"
                            };
                            foreach (var columnName in columnNames)
                            {
                                dtMAStrategy.Columns.Add(columnName);
                            }
                        }

                        if (!item.IsHKCode)
                        {
                            // The MA type is written by name. ImportFile reads column 6 with
                            // int.Parse.
                            dtMAStrategy.Rows.Add((int)StrategyType.MAStrategy, item.StockCode, item.StockName, item.Strategy.ExchangeType, (int)item.SplitType, (int)item.MonitorStatus, maStrategy.MAType.ToString(), (int)maStrategy.OffsetDirection, maStrategy.OffsetRate, entrustType, (int)item.TriggerAction.EntrustPriceType, item.TriggerAction.EntrustPrice, (int)item.TriggerAction.EntrustAmountType, item.TriggerAction.EntrustAmount);
                        }
                    }

                    var qStrategy = item.Strategy as QuantityStrategy;
                    if (qStrategy != null)
                    {
                        if (dtQuantityStrategy == null)
                        {
                            dtQuantityStrategy = new DataTable();
                            string[] columnNames = new string[]
                            {
                                "策略类型","证券代码","证券名称","交易市场","拆单模式","监控状态","总买入金额","买卖类型","委托价格类型","价格","委托数量类型","数量"
                            };
                            foreach (var columnName in columnNames)
                            {
                                dtQuantityStrategy.Columns.Add(columnName);
                            }
                        }

                        if (!item.IsHKCode)
                        {
                            dtQuantityStrategy.Rows.Add((int)StrategyType.QuantityStrategy, item.StockCode, item.StockName, item.Strategy.ExchangeType, (int)item.SplitType, (int)item.MonitorStatus, qStrategy.TotalBalance, entrustType, (int)item.TriggerAction.EntrustPriceType, item.TriggerAction.EntrustPrice, (int)item.TriggerAction.EntrustAmountType, item.TriggerAction.EntrustAmount);
                        }
                    }

                    var upPriceStrategy = item.Strategy as UpPriceSellStrategy;
                    if (upPriceStrategy != null)
                    {
                        if (dtUpPriceSellStrategy == null)
                        {
                            dtUpPriceSellStrategy = new DataTable();
                            string[] columnNames = new string[]
                            {
                                "策略类型","证券代码","证券名称","交易市场","拆单模式","监控状态","买一价格/卖一价格","委托金额(元)","买卖类型","委托价格类型","价格","委托数量类型","数量"
                            };
                            foreach (var columnName in columnNames)
                            {
                                dtUpPriceSellStrategy.Columns.Add(columnName);
                            }
                        }

                        if (!item.IsHKCode)
                        {
                            // Only the amount that matches AmountType is exported, in the same
                            // column that import reads it from.
                            var amount = upPriceStrategy.AmountType == UpPriceSellAmountType.BuyOneAmount ? upPriceStrategy.BidOneAmount : upPriceStrategy.OfferOneAmount;
                            dtUpPriceSellStrategy.Rows.Add((int)StrategyType.UpPriceSellStrategy, item.StockCode, item.StockName, item.Strategy.ExchangeType, (int)item.SplitType, (int)item.MonitorStatus, (int)upPriceStrategy.AmountType, amount, entrustType, (int)item.TriggerAction.EntrustPriceType, item.TriggerAction.EntrustPrice, (int)item.TriggerAction.EntrustAmountType, item.TriggerAction.EntrustAmount);
                        }
                    }
                    //金额模式策略触发
                    var amStrategy = item.Strategy as AmountAdvancedStrategy;
                    if (amStrategy != null)
                    {
                        //创建并初始化datatable
                        if (dtAmountAdvancedStrategy == null)
                        {
                            dtAmountAdvancedStrategy = new DataTable();
                            string[] columnNames = new string[] { "策略类型", "证券代码", "证券名称", "交易市场", "拆单模式", "监控状态", "触发条件类型", "触发条件", "触发金额(万元)", "买卖类型", "委托价格类型", "价格", "委托数量类型", "数量" };
                            foreach (var columnName in columnNames)
                            {
                                dtAmountAdvancedStrategy.Columns.Add(columnName);
                            }
                        }

                        if (!item.IsHKCode)
                            dtAmountAdvancedStrategy.Rows.Add((int)StrategyType.AmountAdvancedStrategy, item.StockCode, item.StockName, item.Strategy.ExchangeType, (int)item.SplitType, (int)item.MonitorStatus, (int)amStrategy.AmountHandicap, (int)amStrategy.TriggerOperator, amStrategy.TriggerAmount, entrustType, (int)item.TriggerAction.EntrustPriceType, item.TriggerAction.EntrustPrice, (int)item.TriggerAction.EntrustAmountType, item.TriggerAction.EntrustAmount);
                    }
                }

                var message = "";
                var error = "";

                // The chosen folder is joined with "\\" and a file name per strategy type.
                var path = dialog.SelectedPath;

                //固定时间导出
                if (dtFixedTime != null)
                {
                    var strategyCount = dtFixedTime.Rows.Count;

                    if (strategyCount == 0)
                    {
                        message += "没有可导出的固定时间策略监控数据.\r\n";
                    }
                    else
                    {
                        // The timestamp goes down to the second, so repeated exports within the
                        // same second could share a name. Each strategy type gets its own file in
                        // the chosen folder.
                        var filePath = path + "\\" + string.Format("strategy_固定时间_{0}.csv", DateTime.Now.ToString("yyyyMMdd_HHmmss"));
                        // ExportCSVFile fills ex. The two true flags are passed as they stand.
                        Exception ex = null;
                        // A false result with a null exception adds no text, so that type is left
                        // out of the summary.
                        if (FileHelper.ExportCSVFile(dtFixedTime, filePath, out ex, true, true))
                        {
                            message += string.Format("固定时间策略成功导出{0}条数据.\r\n", strategyCount);
                        }
                        else if (ex != null)
                        {
                            error += string.Format("固定时间策略导出监控数据失败,错误信息:\r\n{0}", ex.Message);
                        }
                    }
                }

                //价格策略导出
                if (dtPriceAdvanced != null)
                {
                    var strategyCount = dtPriceAdvanced.Rows.Count;

                    if (strategyCount == 0)
                    {
                        message += "没有可导出的价格策略监控数据.\r\n";
                    }
                    else
                    {
                        var filePath = path + "\\" + string.Format("strategy_价格_{0}.csv", DateTime.Now.ToString("yyyyMMdd_HHmmss"));
                        Exception ex = null;
                        if (FileHelper.ExportCSVFile(dtPriceAdvanced, filePath, out ex, true, true))
                        {
                            message += string.Format("价格策略成功导出{0}条数据.\r\n", strategyCount);
                        }
                        else if (ex != null)
                        {
                            error += string.Format("价格策略导出监控数据失败,错误信息:\r\n{0}", ex.Message);
                        }
                    }
                }

                //动态止盈导出
                if (dtMovingStopProfit != null)
                {
                    var strategyCount = dtMovingStopProfit.Rows.Count;

                    if (strategyCount == 0)
                    {
                        message += "没有可导出的动态止盈策略监控数据.\r\n";
                    }
                    else
                    {
                        var filePath = path + "\\" + string.Format("strategy_动态止盈_{0}.csv", DateTime.Now.ToString("yyyyMMdd_HHmmss"));
                        Exception ex = null;
                        if (FileHelper.ExportCSVFile(dtMovingStopProfit, filePath, out ex, true, true))
                        {
                            message += string.Format("动态止盈策略成功导出{0}条数据.\r\n", strategyCount);
                        }
                        else if (ex != null)
                        {
                            error += string.Format("动态止盈策略导出监控数据失败,错误信息:\r\n{0}", ex.Message);
                        }
                    }
                }

                //限制涨跌幅导出
                if (dtChangePct != null)
                {
                    var strategyCount = dtChangePct.Rows.Count;

                    if (strategyCount == 0)
                    {
                        message += "没有可导出的限制涨跌幅策略监控数据.\r\n";
                    }
                    else
                    {
                        var filePath = path + "\\" + string.Format("strategy_限制涨跌幅_{0}.csv", DateTime.Now.ToString("yyyyMMdd_HHmmss"));
                        Exception ex = null;
                        if (FileHelper.ExportCSVFile(dtChangePct, filePath, out ex, true, true))
                        {
                            message += string.Format("限制涨跌幅策略成功导出{0}条数据.\r\n", strategyCount);
                        }
                        else if (ex != null)
                        {
                            error += string.Format("限制涨跌幅策略导出监控数据失败,错误信息:\r\n{0}", ex.Message);
                        }
                    }
                }

                //均线导出
                if (dtMAStrategy != null)
                {
                    var strategyCount = dtMAStrategy.Rows.Count;

                    if (strategyCount == 0)
                    {
                        message += "没有可导出的均线策略监控数据.\r\n";
                    }
                    else
                    {
                        var filePath = path + "\\" + string.Format("strategy_均线_{0}.csv", DateTime.Now.ToString("yyyyMMdd_HHmmss"));
                        Exception ex = null;
                        if (FileHelper.ExportCSVFile(dtMAStrategy, filePath, out ex, true, true))
                        {
                            message += string.Format("均线策略成功导出{0}条数据.\r\n", strategyCount);
                        }
                        else if (ex != null)
                        {
                            error += string.Format("均线策略导出监控数据失败,错误信息:\r\n{0}", ex.Message);
                        }
                    }
                }

                //分仓段导出
                if (dtQuantityStrategy != null)
                {
                    var strategyCount = dtQuantityStrategy.Rows.Count;

                    if (strategyCount == 0)
                    {
                        message += "没有可导出的分仓段策略监控数据.\r\n";
                    }
                    else
                    {
                        var filePath = path + "\\" + string.Format("strategy_分仓段_{0}.csv", DateTime.Now.ToString("yyyyMMdd_HHmmss"));
                        Exception ex = null;
                        if (FileHelper.ExportCSVFile(dtQuantityStrategy, filePath, out ex, true, true))
                        {
                            message += string.Format("分仓段策略成功导出{0}条数据.\r\n", strategyCount);
                        }
                        else if (ex != null)
                        {
                            error += string.Format("分仓段策略导出监控数据失败,错误信息:\r\n{0}", ex.Message);
                        }
                    }
                }

                //上破卖出导出
                if (dtUpPriceSellStrategy != null)
                {
                    var strategyCount = dtUpPriceSellStrategy.Rows.Count;

                    if (strategyCount == 0)
                    {
                        message += "没有可导出的卖一卖一破位卖出策略监控数据.\r\n";
                    }
                    else
                    {
                        var filePath = path + "\\" + string.Format("strategy_卖一卖一破位卖出_{0}.csv", DateTime.Now.ToString("yyyyMMdd_HHmmss"));
                        Exception ex = null;
                        if (FileHelper.ExportCSVFile(dtUpPriceSellStrategy, filePath, out ex, true, true))
                        {
                            message += string.Format("卖一卖一破位卖出策略成功导出{0}条数据.\r\n", strategyCount);
                        }
                        else if (ex != null)
                        {
                            error += string.Format("卖一卖一破位卖出策略导出监控数据失败,错误信息:\r\n{0}", ex.Message);
                        }
                    }
                }
                //金额模式导出
                if (dtAmountAdvancedStrategy != null)
                {
                    var strategyCount = dtAmountAdvancedStrategy.Rows.Count;

                    if (strategyCount == 0)
                    {
                        message += "没有可导出的金额模式策略监控数据.\r\n";
                    }
                    else
                    {
                        var filePath = path + "\\" + string.Format("strategy_金额模式_{0}.csv", DateTime.Now.ToString("yyyyMMdd_HHmmss"));
                        Exception ex = null;
                        if (FileHelper.ExportCSVFile(dtAmountAdvancedStrategy, filePath, out ex, true, true))
                        {
                            message += string.Format("金额模式程成功导出{0}条数据.\r\n", strategyCount);
                        }
                        else if (ex != null)
                        {
                            error += string.Format("金额模式策略导出监控数据失败,错误信息:\r\n{0}", ex.Message);
                        }
                    }
                }

                // Success only, error only, and mixed results each get their own dialog. When both
                // strings are empty no dialog is shown.
                if (!string.IsNullOrEmpty(message) && string.IsNullOrEmpty(error))
                {
                    // Only successes: a single success dialog lists every type written.
                    MessageBox.Success(message, "提示");
                }
                else if (string.IsNullOrEmpty(message) && !string.IsNullOrEmpty(error))
                {
                    // Only errors: the error dialog shows the collected failure texts.
                    MessageBox.Error(error, "提示");
                }

                if (!string.IsNullOrEmpty(message) && !string.IsNullOrEmpty(error))
                {
                    // Mixed results show both texts in one info dialog, with the messages first
                    // and the errors after them.
                    MessageBox.Info(string.Format("{0}{1}", message, error), "提示");
                }
            }
        }

        /// <summary>
        /// 获取委托描述
        /// </summary>
        /// <param name="entrustBs"></param>
        /// <param name="entrustType"></param>
        /// <returns></returns>
        private string GetEntrustDescription(char entrustBs, char entrustType)
        {
            // The table is built on first use. An unknown buy/sell and type pair returns null
            // through ?., and ImportFile treats that as an invalid row.
            if (monitorTypeList == null)
                monitorTypeList = new List<MonitorType>
                {
                    new MonitorType{EntrustBS = '1',EntrustType = '0',Description = "委托买入"},
                    new MonitorType{EntrustBS = '2',EntrustType = '0',Description = "委托卖出"},
                    new MonitorType{EntrustBS = '1',EntrustType = '9',Description = "信用买入"},
                    new MonitorType{EntrustBS = '2',EntrustType = '9',Description = "信用卖出"},
                    new MonitorType{EntrustBS = '1',EntrustType = '6',Description = "担保品买入"},
                    new MonitorType{EntrustBS = '2',EntrustType = '6',Description = "担保品卖出"},
                    new MonitorType{EntrustBS = '2',EntrustType = '7',Description = "担保品划入"},
                    new MonitorType{EntrustBS = '1',EntrustType = '7',Description = "担保品划出"},
                };
            // Both characters must match. Example: '2' with '7' gives "担保品划入", while '1' with '8'
            // has no entry and returns null.
            return monitorTypeList.FirstOrDefault(i => i.EntrustBS == entrustBs && i.EntrustType == entrustType)?.Description;
        }

        /// <summary>
        /// 判断是否支持的市场
        /// </summary>
        /// <param name="snapshot"></param>
        /// <returns></returns>
        private bool IsSupportedMarket(QuoteSnapshot snapshot)
        {
            // The result stays false unless one of the listed market codes matches.
            bool result = false;

            // Only these market codes are accepted for import monitors. Any other snapshot, such
            // as an option, is rejected by ImportMonitorData.
            if (snapshot.MarketCode == MarketCode.SH10 || snapshot.MarketCode == MarketCode.SH20)
                result = true;
            else if (snapshot.MarketCode == MarketCode.SZ10)
                result = true;
            else if (snapshot.MarketCode == MarketCode.CF)
                result = true;
            else if (snapshot.MarketCode == MarketCode.SH1 || snapshot.MarketCode == MarketCode.SH12)
                result = true;

            return result;
        }

        /// <summary>
        /// 普通交易
        /// </summary>
        private int CommonEntrust(MonitorItem item, TriggerRecord record, int requestId)
        {
            // The order takes branch, account, password, token and client id from SecuUser, and
            // code, exchange, amount, price and buy/sell from the record. Reading these from the
            // record means the order matches what the log shows.
            var entrustRequest = new EntrustRequest(SecuUser)
            {
                BranchNo = SecuUser.BranchNo,
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(_toolMenuId, SecuUser),
                FundAccount = SecuUser.FundAccount,
                Password = SecuUser.Password,
                UserToken = SecuUser.UserToken,
                ClientId = SecuUser.ClientId,
                ExchangeType = record.ExchangeType,
                StockCode = record.StockCode,
                EntrustAmount = record.EntrustAmount,
                EntrustPrice = record.EntrustPrice,
                EntrustBs = record.EntrustBS,
                EntrustProp = Default.NULL_STRING,
                PtEntrustSrc = int.Parse(Constant.TOOL_STRATEGY_MONITOR),
                OpStation = TradeHelper.GetOpStationWithEntrustExtra(_toolMenuId, SecuUser),
            };

            // This mark is what ResponseHandler and UfxCallback_OnErrorResponse look for before
            // writing the outcome. The same record object was already queued in notifyCollection,
            // so the log entry picks up this remark.
            record.Remark = string.Format("策略");

            // For Hong Kong items the default empty EntrustProp is replaced before sending.
            if (item.IsHKCode)
            {
                // The Hong Kong property comes from the trigger action.
                entrustRequest.EntrustProp = item.TriggerAction.HKEntrustProp;
                // Hong Kong orders take their price level count from HKPriceLevelInfo. A
                // non-numeric value throws here, before anything is sent.
                entrustRequest.MaxPriceLevels = int.Parse(item.TriggerAction.HKPriceLevelInfo);

                // The return value is passed back to EntrustOrder, which ignores it. The outcome
                // comes back only through the reply events.
                return SecuUser.Api.HKEntrustAsync(entrustRequest, requestId);
            }

            // The same requestId stored in _requestAndTriggerDic is passed to the API call.
            return SecuUser.Api.EntrustAsync(entrustRequest, requestId);
        }

        /// <summary>
        /// 信用交易
        /// </summary>
        private int CreditEntrust(MonitorItem item, TriggerRecord tiggerRecord, int requestId, CreUser user)
        {
            // The margin request takes its account details from the credit user passed in.
            // EntrustType comes from the monitor type, so '9', '6' or '7' reach the API unchanged.
            // RegisteSureFlag is '1' only when that setting reads true.
            var entrustRequest = new MarginEntrustRequest(user)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(_toolMenuId, user),
                StockCode = tiggerRecord.StockCode,
                ExchangeType = tiggerRecord.ExchangeType,
                EntrustPrice = tiggerRecord.EntrustPrice,
                EntrustAmount = tiggerRecord.EntrustAmount,
                EntrustBs = tiggerRecord.EntrustBS,
                EntrustType = item.TriggerAction.MonitorType.EntrustType,
                EntrustProp = Default.NULL_STRING,
                RegisteSureFlag = SettingService.Read<bool>("RegisteSureFlag") ? '1' : '0',
                PtEntrustSrc = int.Parse(Constant.TOOL_STRATEGY_MONITOR),
                OpStation = TradeHelper.GetOpStationWithEntrustExtra(_toolMenuId, user),
            };

            // Set after the request is built and before it is sent, as in CommonEntrust, so that a
            // reply finds the mark.
            tiggerRecord.Remark = string.Format("策略");

            // The margin order uses the credit user's own API and account fields, not SecuUser.
            return user.Api.MarginEntrustAsync(entrustRequest, requestId);
        }

        #endregion
    }
}
