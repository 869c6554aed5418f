/*
 * Keeps one live monitoring row for a futures spread strategy: it prices the spread from its legs'
 * quotes, keeps a per-minute price history and refreshes averages, volatilities and high/low from
 * that history. InitMonitorProps must run first to load Params and the leg list. InitCalValues
 * then seeds the history from K-line data, pulls a snapshot for each leg, subscribes to live depth
 * and starts a one-second timer. Each published quote goes through QuoteAdapter_OnPublished, which
 * updates the matching leg, recomputes spread prices and quantities, and writes this minute's
 * values into the shared dictionaries. The timer thread reads those dictionaries in
 * VolatilityUpdated.
 */
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Timers;
using System.Windows;

namespace SELLAFEN.FutureSpreadAnalysis
{
    /// <summary>
    /// 期货套利监控行数据
    /// </summary>
    public class FutureSpreadMonitorItem : ViewModelBase, ICloneable
    {
        #region 字段
        //当前策略ID
        public int StrategyId
        {
            get { return GetValue(() => StrategyId); }
            set { SetValue(() => StrategyId, value); }
        }
        //策略名称
        public string StrategyName
        {
            get { return GetValue(() => StrategyName); }
            set { SetValue(() => StrategyName, value); }
        }
        //策略类型
        public FutureSpreadGroupType StrategyType
        {
            get { return GetValue(() => StrategyType); }
            set { SetValue(() => StrategyType, value); }
        }
        //投资单元号
        public string InvestunitId
        {
            get { return GetValue(() => InvestunitId); }
            set { SetValue(() => InvestunitId, value); }
        }
        //是否选中
        public bool IsSelect
        {
            get { return GetValue(() => IsSelect); }
            set { SetValue(() => IsSelect, value); }
        }
        //参数
        public Params Params
        {
            get { return GetValue(() => Params); }
            set { SetValue(() => Params, value); }
        }
        //买入价
        public decimal BuyPrice
        {
            get { return GetValue(() => BuyPrice); }
            set { SetValue(() => BuyPrice, value); }
        }
        //买入量
        public double BuyQuantity
        {
            get { return GetValue(() => BuyQuantity); }
            set { SetValue(() => BuyQuantity, value); }
        }
        //卖出价
        public decimal SellPrice
        {
            get { return GetValue(() => SellPrice); }
            set { SetValue(() => SellPrice, value); }
        }
        //卖出量
        public double SellQuantity
        {
            get { return GetValue(() => SellQuantity); }
            set { SetValue(() => SellQuantity, value); }
        }

        //最新价
        public decimal LatestPrice
        {
            get { return GetValue(() => LatestPrice); }
            set
            {
                // Every new latest price re-runs the warning check, so WarningType follows the
                // price without any separate call.
                SetValue(() => LatestPrice, value);
                CheckWarningValue();
            }
        }

        //开仓价
        public decimal OpenPrice
        {
            get { return GetValue(() => OpenPrice); }
            set { SetValue(() => OpenPrice, value); }
        }

        //平仓价
        public decimal ClosePrice
        {
            get { return GetValue(() => ClosePrice); }
            set { SetValue(() => ClosePrice, value); }
        }
        //警示
        public string WarningType
        {
            get { return GetValue(() => WarningType); }
            set { SetValue(() => WarningType, value); }
        }
        //昨收价
        private decimal _preClosePrice;
        /// <summary>
        /// Unlike its neighbours this uses a plain backing field and raises PropertyChanged by name
        /// on every assignment.
        /// </summary>
        public decimal PreClosePrice
        {
            get { return _preClosePrice; }
            set
            {
                _preClosePrice = value;
                OnPropertyChanged("PreClosePrice");
            }
        }

        //结算价
        public decimal PreSettlementPrice
        {
            get { return GetValue(() => PreSettlementPrice); }
            set { SetValue(() => PreSettlementPrice, value); }
        }

        //偏离均值
        public double AverageDeviate
        {
            get { return GetValue(() => AverageDeviate); }
            set { SetValue(() => AverageDeviate, value); }
        }

        //均值
        public double Average
        {
            get { return GetValue(() => Average); }
            set { SetValue(() => Average, value); }
        }

        //波动率
        public double Volatility
        {
            get { return GetValue(() => Volatility); }
            set { SetValue(() => Volatility, value); }
        }

        //波动率区间
        public double VolatilityBandwidth
        {
            get { return GetValue(() => VolatilityBandwidth); }
            set { SetValue(() => VolatilityBandwidth, value); }
        }

        //5分钟年化波动率
        public decimal FiveMinutesVolatility
        {
            get { return GetValue(() => FiveMinutesVolatility); }
            set { SetValue(() => FiveMinutesVolatility, value); }
        }

        //10分钟年化波动率
        public decimal TenMinutesVolatility
        {
            get { return GetValue(() => TenMinutesVolatility); }
            set { SetValue(() => TenMinutesVolatility, value); }
        }

        //15分钟年化波动率
        public decimal FifteenMinutesVolatility
        {
            get { return GetValue(() => FifteenMinutesVolatility); }
            set { SetValue(() => FifteenMinutesVolatility, value); }
        }

        //当日年化波动率
        public decimal DayVolatility
        {
            get { return GetValue(() => DayVolatility); }
            set { SetValue(() => DayVolatility, value); }
        }

        //当日最高价
        public decimal HighestValue
        {
            get { return GetValue(() => HighestValue); }
            set { SetValue(() => HighestValue, value); }
        }

        //当日最低价
        public decimal LowestValue
        {
            get { return GetValue(() => LowestValue); }
            set { SetValue(() => LowestValue, value); }
        }

        //涨跌金额
        public decimal Change
        {
            get { return GetValue(() => Change); }
            set { SetValue(() => Change, value); }
        }

        //预警上限
        public decimal WarningUpperLimit
        {
            get { return GetValue(() => WarningUpperLimit); }
            set
            {
                // A new upper limit is kept only if it is unchanged or not below the lower limit;
                // anything else is dropped silently and the warning is not re-checked. For
                // example, with a lower limit of 10, setting 8 leaves the old upper limit in
                // place.
                if (value == WarningUpperLimit || value >= WarningDownLimit)
                {
                    SetValue(() => WarningUpperLimit, value);
                    CheckWarningValue();
                }
            }
        }

        //预警下限
        public decimal WarningDownLimit
        {
            get { return GetValue(() => WarningDownLimit); }
            set
            {
                // A new lower limit must be strictly below the upper limit (or unchanged), so the
                // two limits may not end up equal through this setter. With an upper limit of 20,
                // setting 20 or 25 is ignored.
                if (value == WarningDownLimit || value < WarningUpperLimit)
                {
                    SetValue(() => WarningDownLimit, value);
                    CheckWarningValue();
                }
            }
        }

        //买入阈值
        public decimal BuyThresholdValue
        {
            get { return GetValue(() => BuyThresholdValue); }
            set { SetValue(() => BuyThresholdValue, value); }
        }
        //买入提醒
        public bool IsBuyReminder
        {
            get { return GetValue(() => IsBuyReminder); }
            set { SetValue(() => IsBuyReminder, value); }
        }

        //卖出阈值
        public decimal SellThresholdValue
        {
            get { return GetValue(() => SellThresholdValue); }
            set { SetValue(() => SellThresholdValue, value); }
        }

        //卖出提醒
        public bool IsSellReminder
        {
            get { return GetValue(() => IsSellReminder); }
            set { SetValue(() => IsSellReminder, value); }
        }

        //+-/*
        public string Operator
        {
            get { return GetValue(() => Operator); }
            set { SetValue(() => Operator, value); }
        }

        //备注
        public string Remark
        {
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }

        //是否触发停牌、开盘涨/跌停价、成交量、未报数量等
        public bool IsHaveHitLimit
        {
            get { return GetValue(() => IsHaveHitLimit); }
            set { SetValue(() => IsHaveHitLimit, value); }
        }

        #endregion

        /// <summary>
        /// One-second repeating timer that drives VolatilityUpdated. InitCalValues creates it at
        /// most once per instance.
        /// </summary>
        System.Timers.Timer VolatilitySignel;
        /// <summary>
        /// Only assigned here, by InitMonitorProps and by Clone, which shares the same table
        /// reference.
        /// </summary>
        private DataTable MonitorTable;
        /// <summary>
        /// Historical K-lines per leg stock code, keyed by bar time. InitCalValues fills it and
        /// takes its minute list from the first leg's entry.
        /// </summary>
        Dictionary<string, Dictionary<DateTime, KLineInfo>> MonitorKLineData = new Dictionary<string, Dictionary<DateTime, KLineInfo>>();
        Dictionary<string, Dictionary<DateTime, KLineInfo>> PricingKLineData = new Dictionary<string, Dictionary<DateTime, KLineInfo>>();
        //All datetime
        List<int> DatetimeList = new List<int>();
        /// <summary>
        /// Trading sessions merged across all legs. InitCalValues stops early when this comes back
        /// empty.
        /// </summary>
        List<TradeSection> TadeTimes = new List<TradeSection>();
        public List<FutureSpreadItemDetail> FirstLegStockList
        {
            get { return GetValue(() => FirstLegStockList); }
            set { SetValue(() => FirstLegStockList, value); }
        }
        public List<FutureSpreadItemDetail> SecondLegStockList
        {
            get { return GetValue(() => SecondLegStockList); }
            set { SetValue(() => SecondLegStockList, value); }
        }
        public List<FutureSpreadItemDetail> StrategyDetailList
        {
            get { return GetValue(() => StrategyDetailList); }
            set { SetValue(() => StrategyDetailList, value); }
        }

        public FutureSpreadPortfolio FirstPortfolio
        {
            get { return GetValue(() => FirstPortfolio); }
            set { SetValue(() => FirstPortfolio, value); }
        }

        public FutureSpreadPortfolio SecondPortfolio
        {
            get { return GetValue(() => SecondPortfolio); }
            set { SetValue(() => SecondPortfolio, value); }
        }
        /// <summary>
        /// Spread price per minute. History is seeded in InitCalValues and live ticks are added in
        /// the quote handler. The timer thread reads it, which is why it is a concurrent
        /// dictionary.
        /// </summary>
        private ConcurrentDictionary<DateTime, double> _priceDic = new ConcurrentDictionary<DateTime, double>();
        /// <summary>
        /// Per-minute spread buy and sell prices, written only by the quote handler in this class.
        /// They are keyed the same way as _priceDic.
        /// </summary>
        public ConcurrentDictionary<DateTime, double> _latestBuyDic = new ConcurrentDictionary<DateTime, double>();
        public ConcurrentDictionary<DateTime, double> _latestSellDic = new ConcurrentDictionary<DateTime, double>();
        public double lltPre = 0;

        public double lltPreButOne = 0;

        /// <summary>
        /// 初始化监控数据明细
        /// </summary>
        public FutureSpreadMonitorItem()
        {
            MonitorKLineData = new Dictionary<string, Dictionary<DateTime, KLineInfo>>();
            PricingKLineData = new Dictionary<string, Dictionary<DateTime, KLineInfo>>();
            DatetimeList = new List<int>();
            TadeTimes = new List<TradeSection>();
            _priceDic = new ConcurrentDictionary<DateTime, double>();
            // Every instance, clones included, attaches to the one shared adapter event. Each
            // instance therefore sees every published snapshot and has to filter by its own legs
            // in the handler.
            QuaberixContext.QuoteAdapter.OnPublished += new OnQuotePublishedEventHandler(QuoteAdapter_OnPublished);
        }

        #region 方法
        /// <summary>
        /// 检验阈值范围
        /// </summary>
        private void CheckWarningValue()
        {
            // When both limits are zero the check is skipped entirely and WarningType keeps
            // whatever it held before.
            if (WarningUpperLimit != 0 || WarningDownLimit != 0)
            {
                // The upper test comes first. With limits 20/10, a price of 25 gives "buy", 5
                // gives "sell" and 15 gives "none". With only an upper limit of 20 set, the lower
                // limit stays 0, so a negative spread of -3 still yields "sell".
                if (LatestPrice >= WarningUpperLimit)
                {
                    WarningType = "buy";
                }
                else if (LatestPrice <= WarningDownLimit)
                {
                    WarningType = "sell";
                }
                else
                {
                    WarningType = "none";
                }
            }
        }

        /// <summary>
        /// 初始化监控数据
        /// </summary>
        public void InitMonitorProps(int strategyId, string Operator, FutureSpreadGroupType GroupType, Params param, List<FutureSpreadItemDetail> list)
        {
            // Params must be set before the lines below, which read the Params property rather
            // than the argument.
            this.Params = param;
            StrategyDetailList = new List<FutureSpreadItemDetail>();
            MonitorTable = new DataTable();
            StrategyId = strategyId;
            this.Operator = Operator;
            this.StrategyType = GroupType;
            BuyThresholdValue = 0;
            SellThresholdValue = 0;
            IsBuyReminder = false;
            IsSellReminder = false;
            // Because the limit setters reject out-of-order values, the order here matters. With
            // both limits at zero, the upper limit takes the buy threshold only if it is not
            // negative. The lower limit then takes the sell threshold only if it is below that
            // upper value; otherwise it stays 0.
            WarningUpperLimit = 0;
            WarningDownLimit = 0;
            Average = 0;
            Volatility = 0;
            VolatilityBandwidth = 0;
            StrategyDetailList = list;
            // Replaces the Operator argument assigned a few lines above, so the value that sticks
            // comes from Params.TwoLegOperator. The thresholds are handled the same way: zeroed
            // first, then loaded from Params.
            this.Operator = Params.TwoLegOperator;
            BuyThresholdValue = Convert.ToDecimal(Params.BuyThresholdValue);
            SellThresholdValue = Convert.ToDecimal(Params.SellThresholdValue);
            IsBuyReminder = Params.IsBuyReminder;
            IsSellReminder = Params.IsSellReminder;
            WarningUpperLimit = Convert.ToDecimal(Params.BuyThresholdValue);
            WarningDownLimit = Convert.ToDecimal(Params.SellThresholdValue);
            Average = Convert.ToDouble(Params.Average);
            Volatility = Convert.ToDouble(Params.Volatility);
            VolatilityBandwidth = Convert.ToDouble(Params.VolatilityBandwidth);
        }

        /// <summary>
        /// 初始化计算精确数据
        /// </summary>
        public void InitCalValues()
        {
            // Depends on InitMonitorProps having supplied the leg list. Without it, no history,
            // subscription or timer is set up.
            if (this.StrategyDetailList == null || this.StrategyDetailList.Count == 0) return;
            // If any leg's ExpireDate is on or before today (as returned by DateTimeToLongDate),
            // the strategy is treated as expired and nothing is started. The quote handler applies
            // the same test.
            if (this.StrategyDetailList.Where(x => DateTimeHelper.DateTimeToLongDate(DateTime.Now) >= x.ExpireDate)?.Count() > 0) return;
            TadeTimes = CommonFunction.GetMixedTradeTime(this != null ? StrategyDetailList : null);
            if (TadeTimes == null || TadeTimes.Count == 0) return;
            DatetimeList = CommonFunction.GetAllDateList(this);
            MonitorKLineData = CommonFunction.GetAllDatesKLineInfo(this, DatetimeList, TadeTimes);
            List<DateTime> hisdatelist = new List<DateTime>();
            // The minute keys come from the first leg only, so its stock code must be a key of
            // MonitorKLineData because the indexer is used. If there is no K-line data at all, the
            // list stays empty and no history is seeded.
            if (MonitorKLineData != null && MonitorKLineData.Count > 0)
            {
                var item = this != null ? StrategyDetailList?.FirstOrDefault() : null;
                var code = item.StockCode;
                hisdatelist = MonitorKLineData[code].Keys.ToList();
            }
            FutureSpreadChartData kLine1 = new FutureSpreadChartData();
            bool canGetClosePrice = true;
            // Historical values are computed on a clone whose leg list is built from each leg's
            // Clone result, so whatever CalculateValueByTime writes goes into the copy and not
            // this row. Creating the clone runs the constructor, which attaches it to the quote
            // event as well.
            var temp = (FutureSpreadMonitorItem)Clone();
            foreach (var item in hisdatelist)
            {
                canGetClosePrice = true;
                CommonFunction.CalculateValueByTime(MonitorKLineData, item, temp, out canGetClosePrice, out kLine1);
                // Minutes the calculation could not price are skipped. A minute that is already
                // present keeps its first value.
                if (canGetClosePrice == true && !_priceDic.ContainsKey(item))
                {
                    _priceDic.TryAdd(item, kLine1.LatestPrice);
                }
            }
            foreach (var item in this.StrategyDetailList)
            {
                var code = item.StockCode;
                // Only the part of MarketNo before the first '.' is passed as the market for both
                // the snapshot lookup and the subscription.
                var market = item.MarketNo.Split('.')?.FirstOrDefault();
                var quote = QuoteHelper.GetSnapshot(code, market);
                // The current snapshot is pushed through the normal quote path right away. This
                // way leg prices, spread prices and the current minute are filled before the first
                // live update arrives.
                if (quote != null)
                    QuoteAdapter_OnPublished(null, quote);
                QuaberixContext.QuoteAdapter.Subscribe(item.StockCode, item.MarketNo.Split('.')?.FirstOrDefault(), this, SubscribeType.LastDepth);
            }

            // Calling InitCalValues again re-seeds and re-subscribes but does not create a second
            // timer.
            if (VolatilitySignel == null)
            {
                VolatilitySignel = new System.Timers.Timer(1000);
                VolatilitySignel.Elapsed += VolatilityUpdated;
                VolatilitySignel.AutoReset = true;
                VolatilitySignel.Enabled = true;
                // The statistics are computed once immediately instead of waiting for the first
                // tick one second later. After that, Elapsed runs on a thread-pool thread.
                VolatilityUpdated(null, null);
            }
        }
        public void Subscribe()
        {
            // Only re-registers the legs with the adapter. After UnSubscribe has detached the
            // handler, quotes from these subscriptions no longer reach this instance.
            foreach (var item in this.StrategyDetailList)
            {
                QuaberixContext.QuoteAdapter.Subscribe(item.StockCode, item.MarketNo.Split('.')?.FirstOrDefault(), this, SubscribeType.LastDepth);
            }
        }
        public void UnSubscribe()
        {
            QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;
            QuaberixContext.QuoteAdapter.CancelSubscribe(this);
        }
        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot snapshot)
        {
            try
            {
                // Snapshots for other instruments are ignored. The code match is case-insensitive,
                // but the market must equal MarketNo exactly.
                var item = this.StrategyDetailList.FirstOrDefault(x => x.StockCode.ToUpper() == snapshot.ProdCode.ToUpper() && x.MarketNo == snapshot.MarketCode);
                if (item == null)
                    return;
                // Once any leg has expired, quotes stop updating the row, so prices and history
                // freeze.
                if (this.StrategyDetailList.Where(x => DateTimeHelper.DateTimeToLongDate(DateTime.Now) >= x.ExpireDate)?.Count() > 0)
                    return;
                // Every leg matching the snapshot is updated, including duplicate entries for the
                // same instrument.
                foreach (var detail in StrategyDetailList)
                {
                    if (snapshot != null && detail.StockCode.ToUpper() == snapshot.ProdCode.ToUpper() && detail.MarketNo == snapshot.MarketCode)
                    {
                        // An empty or missing side of the book sets both price and size for that
                        // side to 0.
                        detail.FirstBuyPrice = snapshot.BidInfos?.Count > 0 ? snapshot.BidInfos[0].Price : 0;
                        detail.FirstBuyNumber = snapshot.BidInfos?.Count > 0 ? snapshot.BidInfos[0].Amount : 0;
                        detail.FirstSellPrice = snapshot.OfferInfos?.Count > 0 ? snapshot.OfferInfos[0].Price : 0;
                        detail.FirstSellNumber = snapshot.OfferInfos?.Count > 0 ? snapshot.OfferInfos[0].Amount : 0;
                        detail.LatestPrice = snapshot.LastPrice;
                        detail.PreClosePrice = snapshot.PreClose;
                        detail.SettlementPrice = snapshot.PreSettlementPrice;
                        detail.UpPrice = snapshot.UpPrice;
                        detail.DownPrice = snapshot.DownPrice;
                    }
                }
                // Leg fields must be current before this runs, because the spread prices and
                // quantities are derived from them.
                CalculateValues();
                DateTime currentdatetime = DateTime.Now;
                // The key is the current minute rounded down and then moved forward one minute.
                // For example, ticks at 10:03:05 and 10:03:59 both land on 10:04:00, and the later
                // one overwrites the earlier, so each minute holds its last tick.
                DateTime datetime = new DateTime(currentdatetime.Year, currentdatetime.Month, currentdatetime.Day, currentdatetime.Hour, currentdatetime.Minute, 0).AddMinutes(1);
                if (!_priceDic.ContainsKey(datetime))
                {
                    _priceDic.TryAdd(datetime, (double)LatestPrice);
                }
                else
                {
                    _priceDic[datetime] = (double)LatestPrice;
                }
                if (!_latestBuyDic.ContainsKey(datetime))
                {
                    _latestBuyDic.TryAdd(datetime, (double)BuyPrice);
                }
                else
                {
                    _latestBuyDic[datetime] = (double)BuyPrice;
                }
                if (!_latestSellDic.ContainsKey(datetime))
                {
                    _latestSellDic.TryAdd(datetime, (double)SellPrice);
                }
                else
                {
                    _latestSellDic[datetime] = (double)SellPrice;
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as an empty leg list making Min throw, is logged here and not
                // rethrown to the quote adapter.
                SELLAFENUserContext.Logger.LogException(ex);
            }
        }
        /// <summary>
        /// 计算不断变化的值
        /// </summary>
        private void CalculateValues()
        {
            //多腿价格
            MultiTradePrice();
            //盈价计算
            ProfitBuySellPrice();
        }

        /// <summary>
        /// 多腿计算
        /// </summary>
        private void MultiTradePrice()
        {
            // CommonFunction.CalculateMultiBuySellPrice receives this whole row. Whatever it
            // leaves in LatestPrice, BuyPrice and SellPrice is what the quote handler then stores
            // per minute.
            CommonFunction.CalculateMultiBuySellPrice(this);
        }

        /// <summary>
        /// 按照价差获取价格
        /// </summary>
        private void ProfitBuySellPrice()
        {
            // With Operator "sell", or with any group type other than Nothing or Ratio,
            // BuyQuantity and SellQuantity are not updated and keep their previous values.
            if (Operator == "sell")
            {
            }
            else
            {
                if (StrategyType == FutureSpreadGroupType.Nothing)
                {
                    CalculateBuySell();
                }
                else if (StrategyType == FutureSpreadGroupType.Ratio)
                {
                    CalculateGroupType();
                }
            }
        }

        private void CalculateBuySell()
        {
            // The spread is limited by its thinnest leg. A buy leg offers its bid size to the
            // spread's buy side, while a leg with any other Leg value offers its ask size there,
            // and the reverse holds for the sell side.
            List<double> buy = new List<double>();
            List<double> sell = new List<double>();
            foreach (var item in this.StrategyDetailList)
            {
                if (item.Leg == "buy")
                {
                    // Legs with a Number of zero are left out of both minimums.
                    if (item.Number != 0)
                    {
                        // Sizes are floored, so fractional depth does not count toward tradable
                        // size.
                        buy.Add(Math.Floor(item.FirstBuyNumber));
                        sell.Add(Math.Floor(item.FirstSellNumber));
                    }
                }
                else
                {
                    if (item.Number != 0)
                    {
                        buy.Add(Math.Floor(item.FirstSellNumber));
                        sell.Add(Math.Floor(item.FirstBuyNumber));
                    }
                }
            }
            // Example: a buy leg with bid 5 and ask 3 plus a sell leg with bid 7 and ask 2 give
            // buy [5, 2] and sell [3, 7], so BuyQuantity is 2 and SellQuantity is 3. If every leg
            // has Number 0, Min on the empty list throws.
            BuyQuantity = buy.Min();
            SellQuantity = sell.Min();
        }

        private void CalculateGroupType()
        {
            // Legs whose Leg is neither "buy" nor "sell" are ignored here, unlike in
            // CalculateBuySell. Sizes are also used without flooring and without checking Number.
            var buyList = this.StrategyDetailList.Where(x => x.Leg == "buy").ToList();
            var sellList = this.StrategyDetailList.Where(x => x.Leg == "sell").ToList();
            // Each call returns the smallest bid or ask size within one leg group, or 0 when that
            // group is empty.
            var buySellMinBuyList = CalcBuySellNumber(EntrustDirection.Buy, buyList);
            var buySellMinSellList = CalcBuySellNumber(EntrustDirection.Sell, buyList);
            var selllBuySellMinBuyList = CalcBuySellNumber(EntrustDirection.Buy, sellList);
            var selllBuySellMinSellList = CalcBuySellNumber(EntrustDirection.Sell, sellList);
            var buyMinList = new List<double>();
            var sellMinList = new List<double>();
            // BuyQuantity is the smaller of the buy legs' minimum bid size and the sell legs'
            // minimum ask size, and SellQuantity mirrors it. Example: buy legs with bids 4 and 6
            // and asks 3 and 9, plus a sell leg with bid 5 and ask 2, give BuyQuantity min(4, 2) =
            // 2 and SellQuantity min(3, 5) = 3. A missing group forces both to 0.
            buyMinList.Add(buySellMinBuyList);
            buyMinList.Add(selllBuySellMinSellList);
            sellMinList.Add(buySellMinSellList);
            sellMinList.Add(selllBuySellMinBuyList);
            BuyQuantity = buyMinList.Min();
            SellQuantity = sellMinList.Min();
        }

        /// <summary>
        /// 计算单组买卖数量
        /// </summary>
        /// <returns></returns>
        private double CalcBuySellNumber(EntrustDirection direction, List<FutureSpreadItemDetail> list)
        {
            List<double> traderOrder = new List<double>();
            // Any direction other than Buy or Sell leaves the list empty, which returns 0.
            if (direction == EntrustDirection.Buy)
            {
                foreach (var item in list)
                {
                    traderOrder.Add(item.FirstBuyNumber);
                }
            }
            else if (direction == EntrustDirection.Sell)
            {
                foreach (var item in list)
                {
                    traderOrder.Add(item.FirstSellNumber);
                }
            }
            // An empty list returns 0 instead of throwing, so an empty leg group drives the
            // combined quantity to 0.
            if (traderOrder.Count > 0)
            {
                return traderOrder.Min();
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 计算复杂属性的变化函数
        /// </summary>
        public void VolatilityUpdated(Object source, ElapsedEventArgs e)
        {
            // Nothing in the first block runs until the minute history holds at least
            // TradeParam.Average points. Because every window check is nested inside it, even the
            // 5-minute volatility waits for that count. For example, with Average set to 20 and 12
            // stored minutes, only the high/low below is refreshed.
            try
            {
                //计算实时的均值和波动率
                if (_priceDic.Count >= GlobalParamsQT.TradeParam.Average)
                {
                    // The live dictionary is copied into a time-ordered collection, so the
                    // calculations work on a snapshot that quote updates from another thread
                    // cannot change mid-pass.
                    SortedDictionary<DateTime, double> myCollection = new SortedDictionary<DateTime, double>(_priceDic, new Internal.DateTimeAscendingComparer());
                    //均值
                    var result = CommonFunction.GetAvgPrice<SortedDictionary<DateTime, double>>(myCollection);
                    Average = result.Value;
                    // A positive value means the current spread is above its average. For example,
                    // a latest price of 12.5 against an average of 10 gives 2.5.
                    AverageDeviate = Convert.ToDouble(LatestPrice) - Average;
                    //5min Year Volatility
                    if (_priceDic.Count >= 5)
                    {
                        // A null result from the volatility helper converts to 0, so the field
                        // shows 0 rather than keeping its previous value.
                        double? avgVolatility = CommonFunction.CalculateHistoryVolatility<SortedDictionary<DateTime, double>>(myCollection, 5);
                        FiveMinutesVolatility = Convert.ToDecimal(avgVolatility);
                    }
                    //10min Year Volatility
                    if (_priceDic.Count >= 10)
                    {
                        double? avgVolatility = CommonFunction.CalculateHistoryVolatility<SortedDictionary<DateTime, double>>(myCollection, 10);
                        TenMinutesVolatility = Convert.ToDecimal(avgVolatility);
                    }
                    //15min Year Volatility
                    if (_priceDic.Count >= 15)
                    {
                        double? avgVolatility = CommonFunction.CalculateHistoryVolatility<SortedDictionary<DateTime, double>>(myCollection, 15);
                        FifteenMinutesVolatility = Convert.ToDecimal(avgVolatility);
                    }
                    //D Year Volatility
                    if (_priceDic.Count >= (int)GlobalParamsQT.TradeParam.Volatility)
                    {
                        // The daily window length is TradeParam.Volatility truncated to an
                        // integer. The same truncated value sets the minimum count required.
                        double? avgVolatility = CommonFunction.CalculateHistoryVolatility<SortedDictionary<DateTime, double>>(myCollection, (int)GlobalParamsQT.TradeParam.Volatility);
                        DayVolatility = Convert.ToDecimal(avgVolatility);
                    }
                }
                // High and low cover every stored minute, seeded history included, not just
                // today's live ticks.
                if (_priceDic != null && _priceDic.Count > 0)
                {
                    //本日波动率
                    var max = Convert.ToDecimal(_priceDic.Values.ToArray()?.Max());
                    // An extreme of exactly 0 is replaced by the latest price. For example, stored
                    // prices of 0 and 3.5 give a lowest value equal to LatestPrice and a highest
                    // value of 3.5.
                    var min = Convert.ToDecimal(_priceDic.Values.ToArray()?.Min());
                    //最高价
                    HighestValue = max == 0 ? LatestPrice : max;
                    //最低价
                    LowestValue = min == 0 ? LatestPrice : min;
                }

            }

            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
        }
        public object Clone()
        {
            // The new instance runs its constructor, so it subscribes to published quotes but
            // starts with empty price history, no K-line data and no timer.
            var item = new FutureSpreadMonitorItem();
            item.Params = this.Params;
            // Each leg is copied through its own Clone, so changes to the clone's legs do not go
            // through this row's list. Params and MonitorTable are shared as references.
            item.StrategyDetailList = this.StrategyDetailList?.Select(x => { return (FutureSpreadItemDetail)x.Clone(); })?.ToList();
            item.MonitorTable = MonitorTable;
            item.StrategyId = this.StrategyId;
            item.Operator = this.Operator;
            item.StrategyType = this.StrategyType;
            item.BuyThresholdValue = this.BuyThresholdValue;
            item.SellThresholdValue = this.SellThresholdValue;
            item.IsBuyReminder = this.IsBuyReminder;
            item.IsSellReminder = this.IsSellReminder;
            // The limits pass through the guarded setters, so the first assignment can be refused
            // depending on the other limit. For example, an upper limit of -5 is rejected while
            // the lower limit is still 0. The repeated assignments below accept it once the lower
            // limit of -10 has been copied.
            item.WarningUpperLimit = this.WarningUpperLimit;
            item.WarningDownLimit = this.WarningDownLimit;
            item.Average = this.Average;
            item.Volatility = this.Volatility;
            item.VolatilityBandwidth = this.VolatilityBandwidth;
            item.Operator = this.Operator;
            item.BuyThresholdValue = this.BuyThresholdValue;
            item.SellThresholdValue = this.SellThresholdValue;
            item.IsBuyReminder = this.IsBuyReminder;
            item.IsSellReminder = this.IsSellReminder;
            item.WarningUpperLimit = this.WarningUpperLimit;
            item.WarningDownLimit = this.WarningDownLimit;
            item.Average = this.Average;
            item.Volatility = this.Volatility;
            item.VolatilityBandwidth = this.VolatilityBandwidth;
            return item;
        }
        #endregion
    }
}
