/*
 * Downloads a CSV of convertible bonds on a background task, turns each row into a ConvertibleInfo
 * and indexes it under both the bond and the underlying stock (code plus exchange type). It then
 * queues every quote snapshot the adapter publishes, and a consumer task updates the matching
 * records and raises ConvertibleInfoUpdate. The constructor returns before loading ends, so the
 * lookups check IsConvertibleInfosReady: GetConvertibleInfo returns null until then, while
 * GetConvertibleInfos waits. Reads and snapshot updates are serialized on InfosLocker.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 可转债服务
    /// </summary>
    public class ConvertibleService : BindableBase
    {
        /// <summary>
        /// 可转债信息是否准备好
        /// </summary>
        private bool IsConvertibleInfosReady { get; set; }

        /// <summary>
        /// 可转债信息的集合
        /// </summary>
        public ObservableCollection<ConvertibleInfo> ConvertibleInfos
        {
            get { return GetValue(() => ConvertibleInfos); }
            set { SetValue(() => ConvertibleInfos, value); }
        }

        /// <summary>
        /// 可转债、正股对应的可转债信息key=value
        /// </summary>
        private Dictionary<BondStockDictionaryKey, List<ConvertibleInfo>> ConvertibleInfosDictionary
        {
            // A bond key maps to a one-element list. A stock key can list several bonds that share
            // the same underlying stock.
            get { return GetValue(() => ConvertibleInfosDictionary); }
            set { SetValue(() => ConvertibleInfosDictionary, value); }
        }

        /// <summary>
        /// 证券行情订阅的证券排序
        /// </summary>
        private List<QuoteCode> SortKeys
        {
            // Codes to subscribe, in file order: a bond code, then its stock code the first time
            // that stock appears.
            get { return GetValue(() => SortKeys); }
            set { SetValue(() => SortKeys, value); }
        }

        /// <summary>
        /// 快照数据的异步并发队列
        /// </summary>
        private BlockingCollection<QuoteSnapshot> QuoteSnapshotReturns
        {
            // Filled from the adapter's OnPublished event and drained by
            // HandleQuoteSnapshotCocurrent.
            get { return GetValue(() => QuoteSnapshotReturns); }
            set { SetValue(() => QuoteSnapshotReturns, value); }
        }

        /// <summary>
        /// 数据的异步锁定化
        /// </summary>
        private readonly object Locker = new object();

        /// <summary>
        /// 可转债数据同步锁定对象
        /// </summary>
        private readonly object InfosLocker = new object();

        /// <summary>
        /// 可转债数据变化事件
        /// </summary>
        public event ConvertibleInfoEventHandler ConvertibleInfoUpdate;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ConvertibleService()
        {
            // The collections are created before InitData, because its background task writes into
            // them at once.
            ConvertibleInfos = new ObservableCollection<ConvertibleInfo>();
            ConvertibleInfosDictionary = new Dictionary<BondStockDictionaryKey, List<ConvertibleInfo>>();
            SortKeys = new List<QuoteCode>();
            QuoteSnapshotReturns = new BlockingCollection<QuoteSnapshot>();
            InitData();
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void InitData()
        {
            // Loading runs on a thread-pool task, so construction does not wait for the download.
            Task.Run(() =>
            {
                InitConvertibleInfos();
                // Attached after loading ends, so snapshots published earlier are not queued. It
                // queues every snapshot the adapter publishes; HandleSnapshot ignores codes it
                // does not hold.
                QuaberixContext.QuoteAdapter.OnPublished += (s, e) => { QuoteSnapshotReturns.Add(e); };
                HandleQuoteSnapshotCocurrent();
                // The consumer is started before subscribing, so the queue is drained as soon as
                // snapshots flow.
                QuoteHelper.SubscribeSnapshot(SortKeys, this);
            });
        }

        /// <summary>
        /// 初始化可转债信息
        /// </summary>
        private void InitConvertibleInfos()
        {
            try
            {
                string url = SettingService.Read<string>("System/ConvertibleFileUrl");
                // Falls back to a built-in address when the setting is missing or empty.
                if (string.IsNullOrEmpty(url))
                {
                    url = "http://203.0.113.10:9091/downloadFile/get_kzz_info.csv";
                }

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url); //实例化web访问类  
                request.Method = "GET";
                using (System.IO.StreamReader reader = new System.IO.StreamReader(request.GetResponse().GetResponseStream(), System.Text.Encoding.UTF8))
                {
                    string strLine = "";
                    string[] tableHead = null;
                    bool findFirstLine = true;
                    while ((strLine = reader.ReadLine()) != null)
                    {
                        // The first line is the header. Columns are found by name in
                        // RowDataToConvertibleInfo, so their order in the file does not matter.
                        if (findFirstLine)
                        {
                            tableHead = strLine.Split(',');
                            findFirstLine = false;
                        }
                        else
                        {
                            string[] rowData = strLine.Split(',');
                            //把数据封装到一个可转债类中
                            ConvertibleInfo convertibleInfo = RowDataToConvertibleInfo(tableHead, rowData);
                            if (convertibleInfo != null)
                            {
                                //只保留一个key对应的可转债信息
                                BondStockDictionaryKey bondDictionaryKey = new BondStockDictionaryKey(convertibleInfo.BondCode, convertibleInfo.ExchangeType);
                                // A repeated bond row is skipped whole, so the first row for a
                                // bond key wins. For example, two different bonds on stock 600000
                                // with exchange "1" both join that stock's list, but the stock
                                // code goes into SortKeys only once.
                                if (!ConvertibleInfosDictionary.ContainsKey(bondDictionaryKey))
                                {
                                    SortKeys.Add(convertibleInfo.BondCodeKey);
                                    ConvertibleInfosDictionary.Add(bondDictionaryKey, new List<ConvertibleInfo>() { convertibleInfo });
                                    BondStockDictionaryKey stockDictionaryKey = new BondStockDictionaryKey(convertibleInfo.StockCode, convertibleInfo.ExchangeType);
                                    if (!ConvertibleInfosDictionary.ContainsKey(stockDictionaryKey))
                                    {
                                        SortKeys.Add(convertibleInfo.StockCodeKey);
                                        ConvertibleInfosDictionary.Add(stockDictionaryKey, new List<ConvertibleInfo>() { convertibleInfo });
                                    }
                                    else
                                    {
                                        ConvertibleInfosDictionary[stockDictionaryKey].Add(convertibleInfo);
                                    }

                                    // Holds only the first record for each bond key, in file
                                    // order.
                                    ConvertibleInfos.Add(convertibleInfo);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Download or read errors are logged, and any rows already loaded are kept.
                UcfContext.LogException(e, "初始化可转债信息");
            }

            // Set even after a failure, so GetConvertibleInfos stops waiting and lookups see
            // whatever was loaded.
            IsConvertibleInfosReady = true;
        }

        /// <summary>
        /// 行情快照的并发缓冲
        /// </summary>
        private void HandleQuoteSnapshotCocurrent()
        {
            Task.Factory.StartNew(() =>
            {
                foreach (var snapshot in QuoteSnapshotReturns.GetConsumingEnumerable())
                {
                    // Exceptions are caught per snapshot, so one bad snapshot does not end the
                    // consumer loop.
                    try
                    {
                        HandleSnapshot(snapshot);
                    }
                    catch (Exception e)
                    {
                        UcfContext.LogException(e);
                    }
                }
            });
        }

        /// <summary>
        /// 处理快照数据
        /// </summary>
        /// <param name="snapshot"></param>
        private void HandleSnapshot(QuoteSnapshot snapshot)
        {
            lock (InfosLocker)
            {
                // The snapshot's market code is turned back into an exchange type so the key
                // matches the keys built from the CSV.
                string exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(snapshot.MarketCode);
                BondStockDictionaryKey bondStockDictionaryKey = new BondStockDictionaryKey(snapshot.ProdCode, exchangeType);
                if (ConvertibleInfosDictionary.ContainsKey(bondStockDictionaryKey))
                {
                    // A stock snapshot updates every bond of that stock, and a bond snapshot
                    // updates its one record. Handlers run on the consumer thread while
                    // InfosLocker is held.
                    ConvertibleInfosDictionary[bondStockDictionaryKey].ForEach(v =>
                    {
                        v.UpdateMarketInfo(snapshot);
                        ConvertibleInfoUpdate?.Invoke(v);
                    });
                }
            }
        }

        /// <summary>
        /// 行数据转换为可转债信息对象
        /// </summary>
        /// <param name="tableHead"></param>
        /// <param name="rowData"></param>
        /// <returns></returns>
        private ConvertibleInfo RowDataToConvertibleInfo(string[] tableHead, string[] rowData)
        {
            ConvertibleInfo result = null;
            try
            {
                // Array.IndexOf returns -1 for a missing header column. Indexing then throws, and
                // the empty catch returns null before result is assigned.
                string bondCode = rowData[Array.IndexOf(tableHead, "bond_code")];
                // Expects a value such as "600000.SS": the part before the dot is the stock code
                // and the part after is the market suffix.
                string[] bondStocks = rowData[Array.IndexOf(tableHead, "stock_code")].Split('.');
                string stockCode = bondStocks[0];
                string exchangeType = MarketToExchangeType(bondStocks[1]);
                // The first market code for the exchange type is used to look up both snapshots,
                // and the MarketCode each snapshot returns is what gets stored.
                string prodQuoteCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(exchangeType).FirstOrDefault();
                string bondMarketCode = QuoteHelper.GetSnapshot(bondCode, prodQuoteCode).MarketCode;
                string stockMarketCode = QuoteHelper.GetSnapshot(stockCode, prodQuoteCode).MarketCode;
                result = new ConvertibleInfo()
                {
                    BondCode = bondCode,
                    BondName = rowData[Array.IndexOf(tableHead, "bond_name")],
                    BondCodeKey = new QuoteCode() { ProdCode = bondCode, MarketCode = bondMarketCode },
                    BondLastPrice = 0d,
                    BondUpDownPercent = 0d,
                    StockCode = bondStocks[0],
                    StockName = rowData[Array.IndexOf(tableHead, "stock_name")],
                    StockCodeKey = new QuoteCode() { ProdCode = stockCode, MarketCode = stockMarketCode },
                    StockLastPrice = 0d,
                    StockUpDownPercent = 0d,
                    ExchangeType = exchangeType,
                    ConvertCode = bondCode,
                    ConvertPrice = ObjectHelper.CastTo<double>(rowData[Array.IndexOf(tableHead, "convert_price")], 0.0d),
                    ConvertValue = ObjectHelper.CastTo<double>(rowData[Array.IndexOf(tableHead, "convert_value")], 0.0d),
                    PremiumRate = ObjectHelper.CastTo<double>(rowData[Array.IndexOf(tableHead, "premium_rate")], 0.0d) / 100,
                    ConvertDate = rowData[Array.IndexOf(tableHead, "convert_date")],
                    MaturityDate = rowData[Array.IndexOf(tableHead, "maturity_date")]
                };

                //转股价格为0的情况过滤掉
                if (DoubleHelper.DoubleEquals(result.ConvertPrice, 0.0))
                {
                    return null;
                }
            }
            catch { }

            return result;
        }

        private string MarketToExchangeType(string market)
        {
            // Case-insensitive: "SS" maps to "1" and "SZ" maps to "2"; any other suffix gives
            // null.
            if (market.ToUpper() == "SS")
            {
                return "1";
            }
            else if (market.ToUpper() == "SZ")
            {
                return "2";
            }
            return null;
        }

        /// <summary>
        /// 获取可转债信息
        /// </summary>
        /// <param name="code">代码</param>
        /// <param name="exchangeType">交易所类型</param>
        /// <returns></returns>
        public ConvertibleInfo GetConvertibleInfo(string code, string exchangeType)
        {
            BondStockDictionaryKey key = new BondStockDictionaryKey(code, exchangeType);
            return GetConvertibleInfo(key);
        }

        /// <summary>
        /// 获取可转债信息
        /// </summary>
        /// <param name="key">代码+交易所类型</param>
        /// <returns></returns>
        public ConvertibleInfo GetConvertibleInfo(BondStockDictionaryKey key)
        {
            // Returns null while loading is still running, rather than waiting.
            if (!IsConvertibleInfosReady)
            {
                return null;
            }

            lock (InfosLocker)
            {
                if (ConvertibleInfosDictionary.ContainsKey(key))
                {
                    // For a stock key with several bonds, this returns the one added first in file
                    // order.
                    return ConvertibleInfosDictionary[key].First();
                }
            }

            return null;
        }

        /// <summary>
        /// 获取可转债信息
        /// </summary>
        public List<ConvertibleInfo> GetConvertibleInfos(Predicate<ConvertibleInfo> filter)
        {
            // Unlike GetConvertibleInfo, this waits in a loop on the flag until loading has ended.
            while (!IsConvertibleInfosReady) { }

            lock (InfosLocker)
            {
                // Filters a copy of ConvertibleInfos and returns a new list, so callers do not
                // hold the live collection.
                return ConvertibleInfos.ToList().FindAll(filter);
            }
        }
    }
}
