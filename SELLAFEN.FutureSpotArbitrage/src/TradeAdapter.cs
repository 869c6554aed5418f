/*
 * Issues batch numbers and maps each one to a template ID. Caches quote snapshots and ETF detail
 * records, and submits ETF subscription and redemption orders through the entrust service. ID, the
 * batch and future-to-spot maps and the ETF details are the state meant for JSON persistence
 * through Save, with SaveID writing ID alone. LoadTradeAdapterOrderId restores ID before new batch
 * numbers are issued. SetTradeApi starts the background ETF code load and clears the maps when the
 * saved date is not today.
 */
using SELLAFEN.Common;
using SELLAFEN.DataCenter;
using TORREBEX.WPF.Core;
using QUABERIX.Common;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// 此对象执行期间有部分状态持久化，不宜复用
    /// </summary>
    public class TradeAdapter : ViewModelBase
    {
        /// <summary>
        /// Signalled by SetTradeApi; as an AutoResetEvent it releases one waiter and then resets
        /// itself.
        /// </summary>
        private AutoResetEvent m_waitTradeApiChanged = new AutoResetEvent(false);
        /// <summary>
        /// Signalled on every GetBatchNo call.
        /// </summary>
        private AutoResetEvent m_waitBatchNoChanged = new AutoResetEvent(false);

        #region property

        /// <summary>
        /// 上一次保存时间
        /// </summary>
        public DateTime SaveTime { get; set; }
        /// <summary>
        /// 批次号初始值

        /// </summary>
        [JsonProperty]
        private int ID { get; set; }
        /// <summary>
        /// 用来用撤回到报盘中的所有全局取消单

        /// </summary>
        /// 
        [JsonIgnore]
        public CancellationTokenSource CancelTaskToken
        {
            get; set;
        } = new CancellationTokenSource();
        /// <summary>
        /// 批次号对应的信息

        /// </summary>
        [JsonProperty]
        private ConcurrentDictionary<int, string> batchNoToTemplateId { get; set; } = new ConcurrentDictionary<int, string>();
        /// <summary>
        /// ETF 基金代码与代码相关信息字典。 每个交易日生成一次便
        /// </summary>
        [JsonProperty]
        private Dictionary<string, ETFDetailInfoResponse> ETFCodeDict { get; set; } = new Dictionary<string, ETFDetailInfoResponse>();

        /// <summary>
        /// 期货代码和现货对应的批次号
        /// int值   0 表示申请中 -1 表示无成交  > 0  表示批次号

        /// </summary>
        [JsonProperty]
        public ConcurrentDictionary<string, int> FutureToSpotDict { get; set; } = new ConcurrentDictionary<string, int>();
        /// <summary>
        /// Refreshed each time a pushed snapshot arrives in OnQuoteSnapshotReceived.
        /// </summary>
        private DateTime LastGetJsonTime = DateTime.Now;
        public event QuoteLostConnectHandler CloseEventHandler;

        /// <summary>
        /// Excluded from JSON and rebuilt on a background task by LoadETFCodes. Readers can see an
        /// empty or partly filled list while that load runs.
        /// </summary>
        [JsonIgnore]
        public List<FullCode> ETFCodes
        {
            get { return GetValue(() => ETFCodes); }
            set { SetValue(() => ETFCodes, value); }
        }

        #endregion
        int initTradeAdapterID = 11000000;
        private object saveIdLock = new object();
        /// <summary>
        /// Keyed by product code, a separator, and the market code cut at its first '.'.
        /// OnQuoteSnapshotReceived and GetSnapshot build the key the same way, so they share
        /// entries.
        /// </summary>
        private ConcurrentDictionary<string, QuoteSnapshot> snapshotCache;

        /// <summary>
        /// The collections are created here as well as in their initializers, so a new instance
        /// always starts with empty maps.
        /// </summary>
        public TradeAdapter()
        {
            //初始化变量

            snapshotCache = new ConcurrentDictionary<string, QuoteSnapshot>();
            batchNoToTemplateId = new ConcurrentDictionary<int, string>();
            FutureToSpotDict = new ConcurrentDictionary<string, int>();
            CancelTaskToken = new CancellationTokenSource();
            ETFCodeDict = new Dictionary<string, ETFDetailInfoResponse>();


          
           
        }
        /// <summary>
        /// 获取批次号

        /// </summary>
        /// <param name="templateID"></param>
        /// <returns></returns>
        public int GetBatchNo(string templateID)
        {
            // Locking the instance serializes the read-increment-register sequence, so concurrent
            // callers never receive the same number.
            lock (this)
            {
                ID++;
                // Lifts any small result into the eight-digit range. From ID 0 the increment gives
                // 1, and 1/10000000 is 0, so the result becomes 10000001. From 10000001 the result
                // is 10000002, which already has eight digits and is left unchanged.
                if (ID / 10000000 == 0)
                {
                    ID = 10000000 + ID;
                }
                m_waitBatchNoChanged.Set();
                // TryAdd keeps the first template registered for a number and does not overwrite
                // it.
                batchNoToTemplateId.TryAdd(ID, templateID);
                return ID;
            }

        }

        /// <summary>
        /// 根据传入的批次号获取 模版 ID  用此获取的ID做批次号-理论价差-实际价差对应信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetTemplateID(int id)
        {
            // An unknown batch number yields an empty string rather than null.
            string value = "";
            if (batchNoToTemplateId.TryGetValue(id, out value))
            {
                return value;
            }
            return "";

        }

        /// <summary>
        /// 此方法要放到此类实例化之后调用
        /// </summary>
        public void SetTradeApi()
        {
            // Init only starts the ETF code load on a background task, so this method returns
            // before ETFCodes is filled.
            m_waitTradeApiChanged.Set();
            Init();
            
            // SaveTime defaults to DateTime.MinValue. The maps are therefore cleared unless a
            // loaded SaveTime carries today's date.
            if (SaveTime.Date != DateTime.Now.Date)
            {
                //交易日变化策略新启一个交易日，一些批次与组合的对应信息清除。如果不清除会占用大量资源
                FutureToSpotDict.Clear();
                batchNoToTemplateId.Clear();
            }
        }

        /// <summary>
        /// 保存路径

        /// </summary>
        public string SavePath { get; set; }

     
        /// <summary>
        /// 获取交易适配器id

        /// </summary>
        /// <returns></returns>
        public int GetID()
        {
            return ID;
        }
        /// <summary>
        /// 设置交易适配器id

        /// </summary>
        /// <returns></returns>
        public void SetInitID(int Id)
        {
            ID = Id;
        }

       
       


       
        public void Init()
        {
            LoadETFCodes();
        }
        private void OnQuoteSnapshotReceived(object sender, QuoteSnapshot e)
        {
            // Records the arrival time before cloning, so the console line prints both the stored
            // time and a fresh Now.
            LastGetJsonTime = System.DateTime.Now;
            var snapshot = QuoteSnapshot.Clone(e);
            System.Console.WriteLine(snapshot.ProdCode + "<unreadable:7676>" + e.MarketCode + "<unreadable:4882>" + LastGetJsonTime.ToString() + "<unreadable:4882>" + System.DateTime.Now.ToString());
            // Drops everything after the first '.' in the market code, so GetSnapshot lookups with
            // the same product and market find this entry.
            string key = snapshot.ProdCode + "<unreadable:2906>" + snapshot.MarketCode.Split(new char[] { System.Convert.ToChar('.') })[0];
            if (snapshotCache.ContainsKey(key))
            {
                // An existing entry is replaced in place with the newest clone.
                snapshotCache[key] = snapshot;
            }
            else
            {
                lock (snapshotCache)
                {
                    snapshotCache.TryAdd(key, snapshot);
                }
            }
        }
        private void LoadETFCodes()
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
           {

               // Runs on the thread pool, so the query and the quote lookups do not block the
               // caller of Init.
               var result = SELLAFENContext.EntrustData.QueryETFCode();
               // A new empty list replaces the old one before it is filled, and that list instance
               // is the one locked below.
               ETFCodes = new List<FullCode>();
               lock (ETFCodes)
               {
                   foreach (var f in result)
                   {
                       var k = QuaberixContext.QuoteAdapter.GetKeyboradWizard(f.FundCode, 20, null, null);
                       // Only the first keyboard-wizard match is kept for each fund code; funds
                       // with no match are skipped.
                       if (k != null && k.Count > 0)
                       {
                           ETFCodes.Add(new FullCode()
                           {
                               QuoteCode = k[0]
                           });
                       }
                   }
               }
           });
        }
        /// <summary>
        /// 批次号与现货对应的信息。 期货代码 + "-" + 现货代码 ->成交批次号。 成交批次号为0时 表示 已报单且还未成交。为-1时表示当天未成交。大于0 表示已成交。
        /// </summary>
        /// <param name="key"></param>
        /// <param name="batchNo"></param>
        public void AddSpotEntrustNo(string key, int batchNo)
        {
            // TryAdd ignores a key that is already present. A second call for the same future-spot
            // pair keeps the first batch number, including 0 or -1.
            FutureToSpotDict.TryAdd(key, batchNo);
        }
      
        /// <summary>
        /// 期货标准委托

        /// </summary>
        /// <param name="response"></param>
        private void OnFutureEntrustQuery(FutureEntrustQueryResponse response)
        {

        }
        /// <summary>
        /// 撤回单子后，期货与现货的对应状态也要重置了，否则就会导致后面再推理论价差导致错单

        /// </summary>
        /// <param name="response"></param>
        private void OnStockEntrustQuery(StockEntrustQueryResponse response)
        {

        }
        /// <summary>
        /// 定时保存批次号

        /// </summary>
        /// <param name="path"></param>
        public void SaveID(string path)
        {
            // Serializes concurrent writes of the ID file.
            lock (saveIdLock)
            {
                JsonHelper.Save<int>(this.ID, path);
            }
        }
        /// <summary>
        /// 保存现场

        /// </summary>
        /// <param name="path"></param>
        public void Save(string path)
        {
            // Writes the whole adapter. Members marked JsonIgnore, such as the token source and
            // ETFCodes, are meant to stay out of the file.
            JsonHelper.Save<TradeAdapter>(this, path);
        }
        /// <summary>
        /// 申购etf

        /// </summary>
        /// <param name="etflist"></param>
        /// <param name="batchNo"></param>
        /// <returns></returns>
        public ETFApplyResonse ApplyEtf(DetailEtf etflist, int batchNo)
        {
            ETFApplyResonse result = new ETFApplyResonse();
            // The ETF detail comes from GetETF, which refreshes it at most once per day; a null
            // result means no detail could be obtained.
            var standard = GetETF(etflist.Code.ProdCode);
            if (standard != null)
            {
                StockEntrustRequest stockEntrustRequest = new StockEntrustRequest();
                // The order amount is the fund's minimum trade unit times the requested count; a
                // unit of 900000 with an Amount of 2 gives 1800000.
                stockEntrustRequest.EntrustAmount = standard.MintradeUnit * etflist.Amount;
                stockEntrustRequest.EntrustBS = EntrustBS.Buy;
                stockEntrustRequest.EntrustPrice = 1;
                stockEntrustRequest.EntrustProp = "<unreadable:4088>";
                stockEntrustRequest.ExchangeType = etflist.Code.Market;
                stockEntrustRequest.StockCode = standard.ETFCode1;
                result.ApplyCode = stockEntrustRequest.StockCode;
                var response = SELLAFENContext.EntrustData.ComStockEntrust(new List<StockEntrustRequest>() { stockEntrustRequest }, batchNo);
                // A per-order error counts only when the call itself succeeded. When the call
                // failed, the else branch reports its top-level error instead.
                if (!response.HasError && response.stockEntrustResponses[0].HasError)
                {
                    result.ErrorInfo = response.stockEntrustResponses[0].ErrorInfo;
                    result.IsError = true;
                }
                else if (response.HasError)
                {
                    result.ErrorInfo = response.ErrorInfo;
                    result.IsError = true;
                }
                // On success the result carries the ETF code in ApplyCode and IsError stays false.
                return result;
            }
            else
            {
                result.ErrorInfo = "<unreadable:7688>";
                result.IsError = true;
                return result;
            }
        }
        /// <summary>
        /// 赎回etf

        /// </summary>
        /// <param name="etf"></param>
        public ETFRedeemResponse RedeemEtf(DetailEtf etf)
        {
            ETFRedeemResponse result = new ETFRedeemResponse();
            // The result starts as an error and is returned only when no ETF detail is found;
            // otherwise the service's own response is returned.
            result.IsError = true;
            result.ErrorInfo = "<unreadable:7710>";
            var standard = GetETF(etf.Code.ProdCode);
            if (standard != null)
            {
                ETFRedeemResponse response = SELLAFENContext.EntrustData.ETFRedeem(new ETFRedeemRequest() { StockCode = standard.ETFCode1, Market = etf.Code.Market, EntrustAmount = standard.MintradeUnit * etf.Amount, EntrustPrice = 1 });
                // The redeem code is stamped onto the service response before it is returned.
                response.RedeemCode = standard.ETFCode1;
                return response;
            }
            else
            {
                return result;
            }
        }

        public QuoteSnapshot GetSnapshot(string prodcode, string market)
        {
            // Cuts the market at its first '.', so the cache key matches the one built in
            // OnQuoteSnapshotReceived.
            market = market.Split(new char[] { System.Convert.ToChar('.') })[0];
            if (snapshotCache.ContainsKey(prodcode + "<unreadable:2906>" + market)) return snapshotCache[prodcode + "<unreadable:2906>" + market]; var snapshot = QuoteHelper.GetSnapshot(prodcode, market);
            // A null snapshot is not cached, so a later call fetches it again.
            if (snapshot == null) { return null; }
            snapshotCache.TryAdd(snapshot.ProdCode + "<unreadable:2906>" + market, snapshot);
            // After the first fetch the product is subscribed for quote pushes with this adapter
            // as subscriber, and later calls are served from the cache.
            QuaberixContext.QuoteAdapter.Subscribe(prodcode, market, this, SubscribeType.Quote); return snapshot;
        }

        /// <summary>
        /// 获取etf股票信息。 有效标志

        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public ETFDetailInfoResponse GetETF(string code)
        {
            try
            {
                // An entry is refetched when it is missing or when the text of its TradingDay
                // differs from today's date rendered with the format shown.
                if (!ETFCodeDict.ContainsKey(code) || ETFCodeDict[code].TradingDay.ToString() != System.DateTime.Now.ToString("<unreadable:2980>"))
                {

                    var response = SELLAFENContext.EntrustData.GetETFDetailInfo(new ETFDetailInfoRequest() { StockCode = code });
                    if (response != null)
                    {
                        if (ETFCodeDict.ContainsKey(code))
                        {
                            ETFCodeDict[code] = response;
                        }
                        else
                        {
                            ETFCodeDict.Add(code, response);
                        }
                    }
                    else
                    {
                        // A null service response returns null even if an older entry for the code
                        // is still in the dictionary.
                        return null;

                    }

                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; execution falls through and returns whatever entry the
                // dictionary holds, which may be stale or null.
                SELLAFENUserContext.Logger.LogError(ex.Message, null);
            }

            ETFDetailInfoResponse etf;
            ETFCodeDict.TryGetValue(code, out etf);
            return etf;
        }

        /// <summary>
        /// 读取适配器Id 在读取保存策略现场的方法中调用

        /// </summary>
        /// <param name="dataPath"></param>
        /// <param name="path"></param>
        public void LoadTradeAdapterOrderId(string dataPath, string path)
        {
            var tradeAdapterPath = System.IO.Path.Combine(dataPath, path);
            var jsonMode = JsonHelper.Read<string>(tradeAdapterPath);
            // With no saved ID file, the assignment below keeps ID at its current value.
            if (jsonMode == null)
            {
                ID = GetID();
                return;
            }
            lock (tradeAdapterPath)
            {
                //首先读取arbit，如果arbit没有读到 读取对应的id
                var arbitrageTradeAdapter = System.IO.Path.Combine(dataPath, "<unreadable:2796>");
                // The maximum key in the arbitrage data file takes precedence over the saved ID.
                // With keys 10000003 and 10000007, ID becomes 10000007, and the next GetBatchNo
                // returns 10000008.
                var arbitrageDataDictObj = JsonHelper.Read<ArbitrageDataDictObj>(arbitrageTradeAdapter);
                if (arbitrageDataDictObj != null)
                {
                    // An empty ArbitrageDatas leaves ID at 0, so the next batch number is
                    // 10000001.
                    int maxID = 0;
                    foreach (var item in arbitrageDataDictObj.ArbitrageDatas)
                    {
                        maxID = Math.Max(item.Key, maxID);
                    }
                    ID = maxID;
                }
                else
                {
                    // Used only when the arbitrage file could not be read; Convert.ToInt32 throws
                    // on text that is not a number.
                    ID = Convert.ToInt32(jsonMode);
                }
            }


        }
        /// <summary>
        /// 检查合同类型与使频次的合同类型是否匹配

        /// </summary>
        /// <param name="order"></param>
        /// <param name="snapshot"></param>
        /// <returns></returns>
        public static bool CanEntrust(EntrustInfo order, QUABERIX.Common.Models.QuoteSnapshot snapshot)
        {
            // The snapshot's state decides which direction is blocked: Arbitrage1 rejects buys and
            // Arbitrage2 rejects sales.
            var scopes = ArbitrageHelper.SnapshotState(snapshot);
            if (scopes == SecurityStatusEnum.Arbitrage1)
            {
                // An order whose market contains the marker string is treated as a futures order
                // and cast accordingly. An order of the other type throws InvalidCastException.
                if (order.Market.Contains("<unreadable:3146>"))
                {
                    if (((FutureEntrustInfo)order).response.EntrustBS == EntrustBS.Buy)
                    {
                        return false;
                    }
                }
                else
                {
                    if (((StockEntrustInfo)order).response.EntrustBS == EntrustBS.Buy)
                    {
                        return false;
                    }
                }
            }
            else if (scopes == SecurityStatusEnum.Arbitrage2)
            {
                if (order.Market.Contains("<unreadable:3146>"))
                {
                    if (((FutureEntrustInfo)order).response.EntrustBS == EntrustBS.Sale)
                    {
                        return false;
                    }
                }
                else
                {
                    if (((StockEntrustInfo)order).response.EntrustBS == EntrustBS.Sale)
                    {
                        return false;
                    }
                }
            }
            // Any other snapshot state, or an order in the permitted direction, is allowed.
            return true;
        }

    }
}
