/*
 * Keeps the list of price-triggered monitor items and the log of the orders they fire, and saves
 * both as per-account JSON files. Messages from the event aggregator add items. Each item raises
 * Triggered once when its condition is met. The handler builds a trigger record, publishes a
 * notification and sends an asynchronous order. The request id of that order is mapped to the
 * record's trigger id in entrustDictionary. The later success or error callback uses this map to
 * find the record and rewrite its Remark. TriggerRecords is only changed on the UI thread, under
 * triggerLocker.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Execute = Bribebex.WPF.Core.Execute;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 行情监控数据
    /// </summary>
    public class MarketMonitorStrategyData : BindableBase
    {
        /// <summary>
        /// 行情监控最大数量
        /// </summary>
        private const int MONITOR_SIZE = 100;

        /// <summary>
        /// 交易会话
        /// </summary>
        private SecuUser secuUser;
        /// <summary>
        /// 委托字典
        /// </summary>
        private ConcurrentDictionary<int, int> entrustDictionary;

        /// <summary>
        /// 当前实例触发器 锁对象
        /// </summary>
        private readonly object triggerLocker = new object();
        /// <summary>
        /// 事件聚合器
        /// </summary>
        private static IEventAggregator eventAggregator;
        /// <summary>
        /// 行情监控项数据配置文件
        /// </summary>
        private string marketMonitorStrategyPath = "Data\\{0}\\MarketMonitorStrategyData.json";
        /// <summary>
        /// 行情触发记录数据配置文件
        /// </summary>
        private string marketMonitorStrategyTriggerRecordPath = "Data\\{0}\\MarketMonitorStrategyTriggerRecord\\{1:yyyy-MM-dd}.json";

        /// <summary>
        /// 构造函数
        /// </summary>
        public MarketMonitorStrategyData()
        {
            // The session is fetched once here and then used for every file path and order
            // request.
            var global =
                (Global)IoC.Get<IGlobal>();
            secuUser = global.SecuUser;
            this.MonitorItems = new ObservableCollection<MarketMonitorStrategyItem>();
            this.TriggerRecords = new ObservableCollection<MarketMonitorStrategyTriggerRecord>();
            this.entrustDictionary = new ConcurrentDictionary<int, int>();
            // Collections start empty; LoadMonitorData and LoadTriggerRecords later replace them
            // with the whole instances read from disk.
            eventAggregator = IoC.Get<IEventAggregator>();
        }

        /// <summary>
        /// 事件聚合器订阅加载行情监控项、委托异步返回等
        /// </summary>
        public void MsgHandle()
        {
            //加载监控项，显示在界面上
            eventAggregator.GetEvent<PubSubEvent<MarketMonitorMessage>>().Subscribe(msg =>
            {
                // At MONITOR_SIZE items the message is refused with a prompt, and nothing is added
                // or saved.
                if (this.MonitorItems.Count >= MONITOR_SIZE)
                {
                    //监控数量上限
                    MessageBox.Info($"监控上限{MONITOR_SIZE}条，不允许新增监控项！", "提示");
                    return;
                }
                this.AddMarketMonitorItem(msg.QuoteCode,
                    msg.TriggerPrice, msg.EntrustPriceType, msg.EntrustPrice, msg.EntrustPriceOffset, msg.EntrustAmount);
            });

            //委托异步返回
            eventAggregator.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Subscribe(msg =>
            {
                // This subscription runs on a background thread, so OnEntrustReturn has to marshal
                // record changes to the UI thread itself.
                OnEntrustReturn(msg.EntrustInfo);
            }, threadOption: ThreadOption.BackgroundThread);

            // Each call to MsgHandle adds another set of subscriptions, so it is meant to run once
            // per instance.
            UfxCallback.OnErrorResponse += UfxCallback_OnErrorResponse;
        }

        /// <summary>
        /// 委托异步回调
        /// </summary>
        /// <param name="response"></param>
        private void OnEntrustReturn(object response)
        {
            // A response of any other type leaves requestId at 0, and the dictionary lookup then
            // decides whether anything happens.
            int requestId = 0;
            string entrustNo = string.Empty;
            if (response is EntrustQryResponse)
            {
                requestId = (response as EntrustQryResponse).RequestId;
                entrustNo = (response as EntrustQryResponse).EntrustNo;
            }
            int triggerId = 0;
            // Only requests sent by OnBatchEntrust are in the dictionary, so order returns from
            // elsewhere in the program are ignored here.
            if (entrustDictionary.TryGetValue(requestId, out triggerId))
                lock (triggerLocker)
                {
                    Execute.OnUIThread(() =>
                    {
                        var record = TriggerRecords.FirstOrDefault(t => t.TriggerId == triggerId);
                        // Only a record still marked as sent is updated, so a success or failure
                        // remark that has already been written is not overwritten by a later
                        // callback.
                        if (record != null && record.Remark == "委托请求已发送")
                        {
                            // Only the part of the order number before the first '&' is shown;
                            // with no '&', the whole string is kept.
                            record.Remark = $"委托成功：委托编号{entrustNo.Split('&')[0]}";
                            this.SaveTriggerRecords();
                        }
                    });
                }
        }

        /// <summary>
        /// 处理委托返回错误
        /// </summary>
        /// <param name="errorNo"></param>
        /// <param name="errorInfo"></param>
        /// <param name="functionNo"></param>
        /// <param name="requestId"></param>
        private void UfxCallback_OnErrorResponse(int errorNo, string errorInfo, int functionNo, int requestId)
        {
            // The error callback hands its work to the thread pool and returns at once; the record
            // update itself still happens on the UI thread.
            Task.Run(() =>
            {
                int triggerId = 0;
                if (entrustDictionary.TryGetValue(requestId, out triggerId))
                {
                    lock (triggerLocker)
                    {
                        Execute.OnUIThread(() =>
                        {
                            var record = TriggerRecords.FirstOrDefault(t => t.TriggerId == triggerId);
                            // The same guard as in OnEntrustReturn, so whichever callback arrives
                            // first decides the final remark.
                            if (record != null && record.Remark == "委托请求已发送")
                            {
                                record.Remark = $"委托失败：{errorInfo}";
                                SaveTriggerRecords();
                            }
                        });
                    }
                }
            });
        }

        /// <summary>
        /// 是否选中全部监控
        /// </summary>
        public bool IsCheckedAll
        {
            get { return GetValue(() => IsCheckedAll); }
            set
            {
                // The callback pushes the new value down to every item currently in MonitorItems.
                SetValue(() => IsCheckedAll, value, () =>
                {
                    foreach (var item in MonitorItems)
                    {
                        item.IsChecked = value;
                    }
                });
            }
        }

        /// <summary>
        /// 行情监控项集合
        /// </summary>
        public ObservableCollection<MarketMonitorStrategyItem> MonitorItems
        {
            get { return GetValue(() => MonitorItems); }
            set { SetValue(() => MonitorItems, value); }
        }
        /// <summary>
        /// 行情触发记录集合
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<MarketMonitorStrategyTriggerRecord> TriggerRecords
        {
            get { return GetValue(() => TriggerRecords); }
            set { SetValue(() => TriggerRecords, value); }
        }

        /// <summary>
        /// 删除行情监控项
        /// </summary>
        /// <param name="item"></param>
        public void Remove(MarketMonitorStrategyItem item)
        {
            // The handler is detached first, so a removed item that still receives quotes no
            // longer places orders through this instance.
            item.Triggered -= MonitorItem_Triggered;
            MonitorItems.Remove(item);
        }

        /// <summary>
        /// 更新 初始化监控状态 监控中及未触发监控对应监控触发处理事件  移除已完成的监控项
        /// </summary>
        public void Update()
        {
            // Items dated yyyyMMdd compare as integers in date order, so Completed items created
            // on an earlier day are dropped, while today's Completed items stay in the list.
            ObservableCollectionHelper.Remove(MonitorItems,
                m => m.MonitorStatus == MarketMonitorStrategyStatus.Completed &&
                int.Parse(DateTime.Now.ToString("yyyyMMdd")) > m.CreateDate);
            foreach (var item in MonitorItems)
            {
                // Stop only acts on Running items, so after this loop no remaining item is
                // subscribed to quotes, and Completed items keep their status.
                item.Stop();
                // Triggered is JsonIgnore'd, so items loaded from disk have no handler; the null
                // check keeps an item from being wired twice when Update runs again.
                if (item.Triggered == null)
                    item.Triggered += MonitorItem_Triggered;
            }
        }

        /// <summary>
        /// 加载监控项配置
        /// </summary>
        public void LoadMonitorData()
        {
            var config = DataHelper.LoadUserJsonData<MarketMonitorStrategyData>(
                string.Format(marketMonitorStrategyPath, secuUser.FundAccount));
            if (config != null)
            {
                // IsCheckedAll is assigned while the old collection is still in place, so any
                // propagation touches the old items; the loaded items keep their own saved
                // IsChecked.
                this.IsCheckedAll = config.IsCheckedAll;
                this.MonitorItems = config.MonitorItems;
                // Update must follow the swap, because only it attaches MonitorItem_Triggered to
                // the loaded items and prunes the finished ones.
                this.Update();
            }
        }
        /// <summary>
        /// 加载触发记录
        /// </summary>
        public void LoadTriggerRecords()
        {
            var data = DataHelper.LoadUserJsonData<List<MarketMonitorStrategyTriggerRecord>>(
                string.Format(marketMonitorStrategyTriggerRecordPath, secuUser.FundAccount, DateTime.Now));
            if (data != null)
                this.TriggerRecords = new ObservableCollection<MarketMonitorStrategyTriggerRecord>(data);
        }
        /// <summary>
        /// 保存监控项配置
        /// </summary>
        public void SaveMonitorData()
        {
            // The whole instance is written, so the check-all flag and every item, including their
            // statuses, are stored together.
            DataHelper.SaveUserJsonData(string.Format(marketMonitorStrategyPath, secuUser.FundAccount), this);
        }
        /// <summary>
        /// 保存触发记录
        /// </summary>
        public void SaveTriggerRecords()
        {
            // Records are kept only if their trigger time is today by yyyyMMdd, which matches the
            // per-day file name used below.
            var todayRecords = TriggerRecords.Where(
                t => t.TriggerTime.ToString("yyyyMMdd") == DateTime.Now.ToString("yyyyMMdd")).ToList();
            // With no records from today, nothing is written, and any existing file for today is
            // left untouched.
            if (todayRecords.Count == 0)
                return;
            DataHelper.SaveUserJsonData(
                string.Format(marketMonitorStrategyTriggerRecordPath, secuUser.FundAccount, DateTime.Now), todayRecords);
        }

        /// <summary>
        /// 监控项触发通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MonitorItem_Triggered(object sender, EventArgs e)
        {
            //委托动作
            var item = sender as MarketMonitorStrategyItem;
            if (item != null)
            {
                // GetEntrustAmount returns 0 unless the action uses a fixed amount.
                var entrustAmount = item.GetEntrustAmount();
                this.OnBatchEntrust(item, entrustAmount);
                // The item was set to Completed before this event fired, so saving here stores
                // that state and the item will not fire again after a reload.
                SaveMonitorData();
            }
        }
        /// <summary>
        /// 批量委托
        /// </summary>
        private void OnBatchEntrust(MarketMonitorStrategyItem item, int entrustAmount)
        {
            var triggerId = TriggerId.New();
            var requestId = RequestId.New();
            // The mapping is added before the order is sent, so a fast callback can already find
            // its trigger.
            entrustDictionary.TryAdd(requestId, triggerId);
            var record = new MarketMonitorStrategyTriggerRecord()
            {
                TriggerId = triggerId,
                TriggerTime = DateTime.Now,
                StockCode = item.StockCode,
                StockName = item.StockName,
                EntrustBS = item.TriggerAction.MonitorType.EntrustBS,
                ExchangeType = item.ExchangeType,
                EntrustType = item.TriggerAction.MonitorType.EntrustType,
                EntrustAmountType = item.TriggerAction.EntrustAmountType,
                EntrustAmount = entrustAmount,
                EntrustPriceType = item.TriggerAction.EntrustPriceType,
                EntrustPrice = this.GetEntrustPrice(item),
            };
            lock (triggerLocker)
            {
                Execute.OnUIThread(() =>
                {
                    // Inserting at index 0 keeps the newest trigger at the top of the list.
                    TriggerRecords.Insert(0, record);
                    SaveTriggerRecords();
                });
            }
            StrategyNotifyPublish(record);
            // The request is sent after the record is queued and the notification is published;
            // the returned value is not used.
            this.SecuBatchEntrust(record, requestId);
        }

        /// <summary>
        /// 委托价格（触发动作的委托价格类型处理出委托价）
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private double GetEntrustPrice(MarketMonitorStrategyItem item)
        {
            // A fixed price is used as stored; every other type is read from the current quote
            // snapshot.
            if (item.TriggerAction.EntrustPriceType == EntrustPriceType.FixedPrice)
                return item.TriggerAction.EntrustPrice;

            double entrustPrice = 0;
            var priceStep = TradeHelper.GetPriceStep(item.StockType, item.ExchangeType, secuUser.NodeType);
            // A side of '1' means buy; every other value is treated as sell. The side is passed on
            // together with the offset and the price step.
            var bs = (item.TriggerAction.MonitorType.EntrustBS == '1') ? EntrustBS.Buy : EntrustBS.Sell;
            var snapshot = QuoteHelper.GetSnapshot(item.StockCode, item.MarketCode);
            // Ask prices map to the snapshot's Offer handicaps; a price type not listed here
            // leaves the price at 0.
            switch (item.TriggerAction.EntrustPriceType)
            {
                case EntrustPriceType.LastPrice:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.LastPrice, bs, OffsetType.Value, item.TriggerAction.EntrustPriceOffset, priceStep);
                    break;
                case EntrustPriceType.UpPrice:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.UpPrice, bs, OffsetType.Value, item.TriggerAction.EntrustPriceOffset, priceStep);
                    break;
                case EntrustPriceType.DownPrice:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.DownPrice, bs, OffsetType.Value, item.TriggerAction.EntrustPriceOffset, priceStep);
                    break;
                case EntrustPriceType.BidPrice1:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidPrice1, bs, OffsetType.Value, item.TriggerAction.EntrustPriceOffset, priceStep);
                    break;
                case EntrustPriceType.BidPrice2:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidPrice2, bs, OffsetType.Value, item.TriggerAction.EntrustPriceOffset, priceStep);
                    break;
                case EntrustPriceType.BidPrice3:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidPrice3, bs, OffsetType.Value, item.TriggerAction.EntrustPriceOffset, priceStep);
                    break;
                case EntrustPriceType.BidPrice4:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidPrice4, bs, OffsetType.Value, item.TriggerAction.EntrustPriceOffset, priceStep);
                    break;
                case EntrustPriceType.BidPrice5:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidPrice5, bs, OffsetType.Value, item.TriggerAction.EntrustPriceOffset, priceStep);
                    break;
                case EntrustPriceType.AskPrice1:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.OfferPrice1, bs, OffsetType.Value, item.TriggerAction.EntrustPriceOffset, priceStep);
                    break;
                case EntrustPriceType.AskPrice2:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.OfferPrice2, bs, OffsetType.Value, item.TriggerAction.EntrustPriceOffset, priceStep);
                    break;
                case EntrustPriceType.AskPrice3:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.OfferPrice3, bs, OffsetType.Value, item.TriggerAction.EntrustPriceOffset, priceStep);
                    break;
                case EntrustPriceType.AskPrice4:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.OfferPrice4, bs, OffsetType.Value, item.TriggerAction.EntrustPriceOffset, priceStep);
                    break;
                case EntrustPriceType.AskPrice5:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.OfferPrice5, bs, OffsetType.Value, item.TriggerAction.EntrustPriceOffset, priceStep);
                    break;
            }
            return entrustPrice;
        }

        /// <summary>
        /// 添加行情监控项（触发条件为条件单的条件[最新价>=XXX]则触发XXX卖出）条件单驱动-对象监控-记录
        /// </summary>
        /// <param name="quoteCode"></param>
        /// <param name="triggerPrice"></param>
        /// <param name="entrustPriceType"></param>
        /// <param name="entrustPrice"></param>
        /// <param name="entrustPriceOffset"></param>
        /// <param name="entrustAmount"></param>
        private void AddMarketMonitorItem(QuoteCode quoteCode, double triggerPrice,
            EntrustPriceType entrustPriceType, double entrustPrice, int entrustPriceOffset, int entrustAmount)
        {
            // The snapshot provides the code, market and name that are stored on the item.
            var snapshot = QuoteHelper.GetSnapshot(quoteCode.ProdCode, quoteCode.MarketCode);
            // Items added here are always stock-type sells with a fixed amount, and they trigger
            // when the last price is at or above triggerPrice.
            var monitorItem = new MarketMonitorStrategyItem()
            {
                StockCode = snapshot.ProdCode,
                MarketCode = snapshot.MarketCode,
                StockName = snapshot.Name,
                StrategyName = "图形化条件单监控",
                ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(snapshot.MarketCode),
                StockType = "0",
                TriggerPrice = triggerPrice,
                TriggerPram = $"最新价>={triggerPrice}",
                TriggerAction = new MarketMonitorStrategyTriggerAction()
                {
                    MonitorType = new MarketMonitorStrategyMonitorType()
                    {
                        EntrustBS = '2',
                        EntrustType = '0',
                        Description = "卖出"
                    },
                    EntrustPriceType = entrustPriceType,
                    EntrustPrice = entrustPrice,
                    EntrustPriceOffset = entrustPriceOffset,
                    EntrustAmountType = EntrustAmountType.FixedAmount,
                    EntrustAmount = entrustAmount
                }

            };
            // The handler is attached before Start, so a trigger caused by the first snapshot
            // after subscribing is not missed.
            monitorItem.Triggered += MonitorItem_Triggered;
            this.MonitorItems.Add(monitorItem);
            monitorItem.Start();
            // Saved right away, so the new item survives a restart even if it never triggers.
            this.SaveMonitorData();
        }

        /// <summary>
        /// 发布策略通知
        /// </summary>
        /// <param name="record"></param>
        private void StrategyNotifyPublish(MarketMonitorStrategyTriggerRecord record)
        {
            StrategyNotificationInfo info = new StrategyNotificationInfo()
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
                ExchangeType = record.ExchangeType
            };
            // The notification is built from the record, so it shows the same price and amount
            // that are sent in the order.
            eventAggregator.GetEvent<PubSubEvent<NotifyMessage>>().Publish(
               new NotifyMessage()
               {
                   Message = info,
                   NotificationType = NotificationType.StrategyMonitor
               });
        }
        /// <summary>
        /// 证券委托
        /// </summary>
        private int SecuBatchEntrust(MarketMonitorStrategyTriggerRecord triggerRecord, int requestId)
        {
            var data = new EntrustRequest(secuUser)
            {
                //以下可设为固定值
                BranchNo = secuUser.BranchNo,
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(200, secuUser),
                //从委托标的中获取值
                FundAccount = secuUser.FundAccount,
                Password = secuUser.Password,
                UserToken = secuUser.UserToken,
                ClientId = secuUser.ClientId,
                ExchangeType = triggerRecord.ExchangeType,
                StockCode = triggerRecord.StockCode,
                EntrustAmount = triggerRecord.EntrustAmount,
                EntrustPrice = triggerRecord.EntrustPrice,
                EntrustBs = triggerRecord.EntrustBS,
                EntrustProp = "0",
                PtEntrustSrc = int.Parse(Constant.TOOL_STRATEGY_MONITOR),
                OpStation = TradeHelper.GetOpStationWithEntrustExtra(200, secuUser)
            };
            // Setting this exact text is what lets OnEntrustReturn and UfxCallback_OnErrorResponse
            // recognise the record as still pending.
            triggerRecord.Remark = $"委托请求已发送";
            return secuUser.Api.EntrustAsync(data, requestId);
        }

    }
}
