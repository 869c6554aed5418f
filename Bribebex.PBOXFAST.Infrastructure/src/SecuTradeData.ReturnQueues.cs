/*
 * Keeps a securities account's trade data current: a timed update queries capital and then
 * positions, and a periodic check retries the stock-account query while none are loaded. Pushed
 * order and deal returns are filtered by the account's node type, logged, patched and added to two
 * queues. Separate consumer loops drain those queues, hand each item to its handler, then publish
 * update messages and play a sound. Query results are merged into existing order records so that a
 * terminal status is never replaced by a non-terminal one. Startup runs four initial queries in
 * parallel and marks the data as initialized even if they fail.
 */
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 证券业务
    /// </summary>
    public partial class SecuTradeData : TradeData
    {
        /// <summary>
        /// 证券账户定时查询
        /// </summary>
        protected override async Task Update()
        {
            // The awaits run one after another, so the position query starts only after the
            // capital query finishes. The timing message is published only after both complete; if
            // either throws, it is not published.
            await QueryCapitalInfo();
            await QueryPositionInfo();

            EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>().Publish(new TimingUpdateMessage { FundAccount = this.User.FundAccount });
        }

        /// <summary>
        /// 转发通知
        /// </summary>
        protected override async void RobinCheck()
        {
            // The counter grows by one on every call, so the query can run only on calls 10, 20,
            // 30 and so on. It runs on those calls only while no stock accounts are loaded, so it
            // stops once a query fills the list.
            StockAccountCheckInterval = StockAccountCheckInterval + 1;
            if (StockAccountCheckInterval % 10 == 0 && (StockAccountInfos is null || StockAccountInfos.Count == 0))
            {
                await QueryStockAccount();
            }
        }

        /// <summary>
        /// 加载存储的数据
        /// </summary>
        /// <param name="path">程序路径</param>
        /// <param name="dateFlag">是否查询</param>
        /// <param name="typeNameHandling">指定类型名处理的序列化</param>
        public static ObservableCollection<AmAssetQryResponse> LoadUserJsonData(string path, bool dateFlag = false, TypeNameHandling typeNameHandling = TypeNameHandling.None)
        {
            // A missing file returns null, the same result as a read failure, so callers must
            // handle null and cannot tell the two cases apart.
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                using (StreamReader file = new StreamReader(path))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    serializer.TypeNameHandling = typeNameHandling;
                    serializer.Formatting = Formatting.Indented;
                    using (JsonReader reader = new JsonTextReader(file))
                    {
                        // The file holds a JsonDataWrapper object; only its Data list is returned
                        // and Message is ignored. Any I/O or parse exception is logged with the
                        // path and gives null.
                        var obj = serializer.Deserialize<JsonDataWrapper<ObservableCollection<AmAssetQryResponse>>>(reader);
                        return obj.Data;
                    }
                }
            }
            catch (Exception ex)
            {
                string exceptionMsg = $"加载存储的数据失败, File={path}";
                UcfContext.LogException(ex, exceptionMsg);
                return null;
            }
        }

        #region 接收异步交易回报

        /// <summary>
        /// 处理委托回报
        /// </summary>
        private void ProcessEntrustReturn(EntrustReturn entrustData)
        {
            if (this.User.NodeType == NodeType.BELRALOR)
            {
                // BELRALOR pushes are kept only when the account matches a loaded asset entry with
                // asset property "0"; with no such entry every push is dropped.
                var amAssetInfo = AmAssetInfos.FirstOrDefault(x => x.AccountCode == entrustData.AccountCode && x.AssetProp == '0');
                if (amAssetInfo == null)
                {
                    return;
                }
            }
            // For O32, a stock code of "-1" is always dropped. When an asset entry with property
            // '0' exists, the push must match both the user's account code and the combination
            // number of the first such entry. With no such entry, the push passes.
            if (this.User.NodeType == NodeType.O32)
            {
                if (entrustData.StockCode == "-1")
                {
                    return;
                }
                if (AmAssetInfos.Any(x => x.AssetProp == '0'))
                {
                    var combiNo = AmAssetInfos.First(x => x.AssetProp == '0').CombiNo;
                    if (entrustData.AccountCode != this.User.AccountCode || entrustData.CombiNo != combiNo)
                    {
                        return;
                    }
                }
            }
            // Logging happens after the BELRALOR and O32 filters but before the asset-property and
            // status filters, so pushes dropped later are still written to the log.
            UcfContext.LogInfo(JsonConvert.SerializeObject(entrustData), "委托回报");
            //筛选出证券账户回报集合
            if (this.User.NodeType == NodeType.HTS || this.User.NodeType == NodeType.ABOSS || this.User.NodeType == NodeType.ABOSS5)
            {
                if (entrustData.AssetProp != '0')
                {
                    return;
                }
            }
            // For KCXP, a status '5' push is kept only if the filled and withdrawn amounts add up
            // to the order amount. For example, with an order of 1000, fills of 300 and a
            // withdrawal of 700 give 1000, so it is kept; with a withdrawal of 500 the sum is 800,
            // so it is dropped.
            if (this.User.NodeType == NodeType.KCXP && entrustData.EntrustStatus == '5' && entrustData.BusinessAmount + entrustData.WithdrawAmount != entrustData.EntrustAmount)
            {
                return;
            }

            // Pushes with a blank order type go to the separate bag and return here, so they skip
            // the status whitelists below and never reach the order queue.
            if (entrustData.EntrustType == ' ')
            {
                //添加合并回报;
                entrustReturnBag.Add(entrustData);
                return;
            }
            if (this.User.NodeType == NodeType.CYLENO) //国君状态筛选
            {
                // CYLENO, CALVORIA, NORRAVEX, BELRALOR, ABOSS and ABOSS5 share one whitelist of statuses; any
                // other status is dropped before queueing.
                if (!new char[] { 'a', '0', '1', '2', '3', '5', 'A' }.Contains(entrustData.EntrustStatus))
                {
                    return;
                }
            }
            if (this.User.NodeType == NodeType.CALVORIA) //江证快点状态筛选
            {
                if (!new char[] { 'a', '0', '1', '2', '3', '5', 'A' }.Contains(entrustData.EntrustStatus))
                {
                    return;
                }
            }
            if (this.User.NodeType == NodeType.NORRAVEX) //光大交易端状态筛选
            {
                if (!new char[] { 'a', '0', '1', '2', '3', '5', 'A' }.Contains(entrustData.EntrustStatus))
                {
                    return;
                }
            }
            if (this.User.NodeType == NodeType.BELRALOR) // 恒创通响回报状态筛选
            {
                if (!new char[] { 'a', '0', '1', '2', '3', '5', 'A' }.Contains(entrustData.EntrustStatus))
                {
                    return;
                }
            }
            if (this.User.NodeType == NodeType.ABOSS) // ABOSS6 回报状态筛选
            {
                if (!new char[] { 'a', '0', '1', '2', '3', '5', 'A' }.Contains(entrustData.EntrustStatus))
                {
                    return;
                }
            }
            if (this.User.NodeType == NodeType.ABOSS5) // ABOSS5 回报状态筛选
            {
                if (!new char[] { 'a', '0', '1', '2', '3', '5', 'A' }.Contains(entrustData.EntrustStatus))
                {
                    return;
                }
            }
            // Only pushes that pass every filter reach this queue, which ConsumeEntrustReturnQueue
            // drains.
            entrustReturnQueue.Add(entrustData);
        }

        /// <summary>
        /// 收到成交回报
        /// </summary>
        private void ProcessDealReturn(DealReturn dealData)
        {
            if (this.User.NodeType == NodeType.BELRALOR)
            {
                var amAssetInfo = AmAssetInfos.FirstOrDefault(x => x.AccountCode == dealData.AccountCode && x.AssetProp == '0');
                if (amAssetInfo == null)
                {
                    return;
                }
            }
            if (this.User.NodeType == NodeType.O32)
            {
                if (dealData.StockCode == "-1")
                {
                    return;
                }
                if (AmAssetInfos.Any(x => x.AssetProp == '0'))
                {
                    var combiNo = AmAssetInfos.First(x => x.AssetProp == '0').CombiNo;
                    if (dealData.AccountCode != this.User.AccountCode || dealData.CombiNo != combiNo)
                    {
                        return;
                    }
                }
            }

            UcfContext.LogInfo(JsonConvert.SerializeObject(dealData), "成交回报");

            //筛选出证券账户回报集合
            if (this.User.NodeType == NodeType.HTS || this.User.NodeType == NodeType.ABOSS || this.User.NodeType == NodeType.ABOSS5)
            {
                if (dealData.AssetProp != '0')
                {
                    return;
                }
            }
            // When BeforeDealQueue returns false, the push is dropped before any defaults are
            // applied, before it is queued and before any message is published.
            if (!BeforeDealQueue(dealData))
            {
                return;
            }

            if (dealData.ExchangeType == "G" || dealData.ExchangeType == "H")
            {
                // A null or blank prop takes the default.
                if (string.IsNullOrEmpty(dealData.EntrustProp?.Trim()))
                {
                    dealData.EntrustProp = "4"; //沪港通默认为限价
                }
            }

            if (dealData.EntrustProp == "F")
            {
                // For entrust prop "F", the business balance is replaced with the business amount
                // times 100; for example, an amount of 50 gives 5000. The stock-type lookup below
                // is then skipped for these pushes.
                dealData.BusinessBalance = dealData.BusinessAmount * 100;
            }
            else if (this.User.NodeType==NodeType.CYLENO || this.User.NodeType == NodeType.ATP || this.User.NodeType == NodeType.HTFTS)
            {
                // Only when the prop is not "F" is the stock type for these three node types
                // recomputed from the code and the exchange type.
                dealData.StockType = TradeHelperBase.GetStockType(dealData.StockCode, dealData.ExchangeType);
            }
            if (dealData.RealStatus == '2' && string.IsNullOrEmpty(dealData.CancelInfo))
            {
                //解决交易回报可能没有废单原因问题
                var cancelInfo = dealData.ExchangeType == "G" || dealData.ExchangeType == "H" ? HKEntrustDictionary.TryGetValue(dealData.EntrustNo, out EntrustQryResponse value) ? value.CancelInfo : "" : EntrustDictionary.TryGetValue(dealData.EntrustNo, out EntrustQryResponse value1) ? value1.CancelInfo : "";
                if (!string.IsNullOrEmpty(cancelInfo))
                {
                    dealData.CancelInfo = cancelInfo;
                }
            }
            dealReturnQueue.Add(dealData);

            // Both messages are published on the push thread right after the deal is queued.
            // Subscribers may therefore see the deal before ConsumeDealReturnQueue has handled it.
            // The deal message always carries asset property '0', while the notification carries
            // the user's own property.
            EventAggregator.GetEvent<PubSubEvent<DealReturnMessage>>().Publish(new DealReturnMessage { DealReturn = dealData, AssetProp = '0' });

            EventAggregator.GetEvent<PubSubEvent<NotifyMessage>>().Publish(new NotifyMessage
            {
                Message = dealData,
                NotificationType = NotificationType.Secu,
                AssetProp = User.AssetProp,
                EntrustReference = dealData.EntrustReference,
                AccountCode = User.AccountCode,
                HashValue = dealData.HashValue
            });
        }

        /// <summary>
        /// 用查询结果更新委托数据
        /// </summary>
        private void SetEntrustProperties(EntrustQryResponse entrustData, EntrustQryResponse value)
        {
            // Descriptive fields are always copied from the query result, whatever the status of
            // either record.
            entrustData.EntrustTime = value.EntrustTime;
            entrustData.BusinessPrice = value.BusinessPrice;
            entrustData.EntrustPrice = value.EntrustPrice;
            entrustData.EntrustProp = value.EntrustProp;
            entrustData.StockCode = value.StockCode;
            entrustData.StockName = value.StockName;
            entrustData.ExchangeType = value.ExchangeType;
            entrustData.BusinessBalance = value.BusinessBalance;
            entrustData.CancelInfo = value.CancelInfo;
            entrustData.EntrustType = value.EntrustType;
            entrustData.EntrustBS = value.EntrustBS;
            entrustData.InitDate = value.InitDate;
            entrustData.AccountCode = value.AccountCode;
            entrustData.MaxPriceLevels = value.MaxPriceLevels;
            entrustData.EntrustNoPrefix = value.EntrustNoPrefix;
            entrustData.ClientName = value.ClientName;
            entrustData.EntrustReference = value.EntrustReference;
            entrustData.AssetProp = value.AssetProp;

            // The status and amount fields are copied unless the current status is in this set and
            // the new one is not. For example, current '5' with new '1' keeps '5' and its amounts,
            // while current '1' takes any new value. This stops a stale query result from
            // reopening a finished order.
            bool orginStatus = new[] { '2', '5', '9', '6', '7' }.Contains(entrustData.EntrustStatus);
            bool newStatus = new[] { '2', '5', '9', '6', '7' }.Contains(value.EntrustStatus);
            if (!orginStatus || newStatus)
            {
                entrustData.EntrustStatus = value.EntrustStatus;
                entrustData.BusinessAmount = value.BusinessAmount;
                entrustData.EntrustAmount = value.EntrustAmount;
                entrustData.WithdrawAmount = value.WithdrawAmount;
                // The open amount is the order amount minus the filled and withdrawn amounts, for
                // example 1000 − 300 − 200 = 500. Status '9' forces it to 0.
                entrustData.EntrustingAmount = value.EntrustStatus == '9' /*9-全部撤单*/ ? 0 : value.EntrustAmount - value.BusinessAmount - value.WithdrawAmount;
            }
        }

        /// <summary>
        /// 处理成交回报队列
        /// </summary>
        private void ConsumeDealReturnQueue()
        {
            // The consuming enumeration removes each deal as it is read, so every item is handled
            // once. If the handler throws, only the message is logged; the update message and
            // sound for that deal are skipped and the loop goes on with the next item.
            foreach (DealReturn dealData in dealReturnQueue.GetConsumingEnumerable())
            {
                try
                {
                    HandleDealReturn(dealData);
                }
                catch (Exception ex)
                {
                    UcfContext.LogInfo(ex.Message, "ConsumeDealReturnQueue");
                    continue;
                }
                EventAggregator.GetEvent<PubSubEvent<DealInfoUpdateMessage>>().Publish(new DealInfoUpdateMessage { UpdateType = "DealReturn", FundAccount = this.User.FundAccount, StockCode = dealData.StockCode });
                PlaySound(DealPushSoundFile);
            }
        }

        /// <summary>
        /// 处理委托回报队列
        /// </summary>
        private void ConsumeEntrustReturnQueue()
        {
            // Mirrors the deal consumer: a failing item is logged and skipped without its message
            // or sound, and the loop keeps running.
            foreach (EntrustReturn entrustData in entrustReturnQueue.GetConsumingEnumerable())
            {
                try
                {
                    HandleEntrustReturn(entrustData);
                }
                catch (Exception ex)
                {
                    UcfContext.LogInfo(ex.Message, "ConsumeEntrustReturnQueue");
                    continue;
                }
                EventAggregator.GetEvent<PubSubEvent<EntrustInfoUpdateMessage>>().Publish(new EntrustInfoUpdateMessage { FundAccount = this.User.FundAccount, StockCode = entrustData.StockCode });
                PlaySound(EntrustPushSoundFile);
            }
        }
        #endregion

        /// <summary>
        /// 初始化交易数据
        /// </summary>
        private void InitializeTradeData()
        {
            try
            {
                // The four initial queries run in parallel on the thread pool, and WaitAll blocks
                // the calling thread until all have ended. Any failure surfaces as a single
                // exception, which is logged.
                Task task1 = Task.Run(() => InitialQuery1Async());
                Task task2 = Task.Run(() => InitialQuery2Async());
                Task task3 = Task.Run(() => InitialQuery3Async());
                Task task4 = Task.Run(() => InitialQuery4Async());
                Task.WaitAll(new Task[] { task1, task2, task3, task4 });
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex, null);
            }
            finally
            {
                // The flag is set in finally, so it also becomes true after a failed query; a true
                // value means the initial queries are finished, not that they succeeded.
                TradeDataInitialized = true;
            }
        }

        /// <summary>
        /// Gives the shape of the stored JSON file read by LoadUserJsonData: a message plus the
        /// typed payload.
        /// </summary>
        internal class JsonDataWrapper<T>
        {
            public string Message { get; set; }

            public T Data { get; set; }
        }
    }
}
