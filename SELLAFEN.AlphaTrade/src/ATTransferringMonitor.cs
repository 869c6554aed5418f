/*
 * Holds the state for swapping one stock basket into another: the sell basket, the target basket,
 * trigger settings, grid selections and per-stock counts, all kept in a property store through
 * GetValue and SetValue. Assigning TargetPortfolio can halt per-stock trading on the sell rows and
 * always re-links the order basket. StartTransferring checks the sell plan, resets status and
 * parameters, starts hedging and every trade manager, and runs DoCalculation only on a first
 * start. Transferring builds the sell plan, sell data, transfer details and hedge amounts in that
 * order, then always hands control to its completion callback. UnsubcribeSnapshot drops quotes
 * only for stocks the sell basket does not also hold.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SELLAFEN.AlgoTrade;
using SELLAFEN.DataCenter;
using TORREBEX.Log;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.Core;

namespace SELLAFEN.AlphaTrade
{
    public partial class ATTransferringMonitor : ATTradeMonitor
    {
        #region domain property
        /// <summary>
        /// Setter runs a side effect before storing: live trading on the old basket is stopped
        /// first, then the new value is stored, then RefreshTargetPortfolio fires for every
        /// assignment, including re-assigning the same basket.
        /// </summary>
        public ATPortfolioMonitorItem TargetPortfolio
        {
            get { return GetValue(() => TargetPortfolio); }
            set
            {
                #region 切换监控篮子的时候， 如果交易状态为“交易中”， 那么个股必须要停止真实交易
                // The stop loop runs only when a different, non-null basket replaces an existing
                // one while that old basket's TradeStatus is Default. It walks SellMonitorItems,
                // not the target rows, and is skipped when SellMonitorItems is null.
                // TargetPortfolio here still reads the previous basket because SetValue has not
                // run yet.
                if (TargetPortfolio != null && TargetPortfolio != value && SellMonitorItems != null && TargetPortfolio.TradeStatus == ATPortfolioTradeStatus.Default)
                {
                    foreach (var item in SellMonitorItems)
                    {
                        StopStockTradeAlg(item);
                    }
                }
                #endregion

                // Storing comes after the loop so the comparison above sees the old value;
                // RefreshTargetPortfolio then receives the new one.
                SetValue(() => TargetPortfolio, value);

                //不管是交易还是实时监控状态，只要更改过篮子，需要触发和下单篮子联动
                RefreshTargetPortfolio(value);
            }
        }

        public ATPortfolio SellPortfolio
        {
            get { return GetValue(() => SellPortfolio); }
            set { SetValue(() => SellPortfolio, value); }
        }
        public ATPortfolio BuyPortfolio
        {
            get { return GetValue(() => BuyPortfolio); }
            set { SetValue(() => BuyPortfolio, value); }
        }


        public AdjustPositionType AdjustPosition
        {
            get { return GetValue(() => AdjustPosition); }
            set { SetValue(() => AdjustPosition, value); }
        }
        public DateTime TriggerBeginTime
        {
            get { return GetValue(() => TriggerBeginTime); }
            set { SetValue(() => TriggerBeginTime, value); }
        }
        public DateTime TriggerEndTime
        {
            get { return GetValue(() => TriggerEndTime); }
            set { SetValue(() => TriggerEndTime, value); }
        }
        public Double Ratio
        {
            get { return GetValue(() => Ratio); }
            set { SetValue(() => Ratio, value); }
        }
        public Double TriggerSpread
        {
            get { return GetValue(() => TriggerSpread); }
            set { SetValue(() => TriggerSpread, value); }
        }
        public Handicap TargetHandicap
        {
            get { return GetValue(() => TargetHandicap); }
            set { SetValue(() => TargetHandicap, value); }
        }
        public int? TargetOffset
        {
            get { return GetValue(() => TargetOffset); }
            set { SetValue(() => TargetOffset, value); }
        }

        /// <summary>
        /// Read by GetTargetMonitorDic and UnsubcribeSnapshot; when null, GetTargetMonitorDic
        /// returns null and UnsubcribeSnapshot returns without clearing isSubscribe.
        /// </summary>
        public ObservableCollection<ATTradeMonitorItem> TargetMonitorItems
        {
            get { return GetValue(() => TargetMonitorItems); }
            set { SetValue(() => TargetMonitorItems, value); }
        }

        /// <summary>
        /// When this is null, UnsubcribeSnapshot treats every target stock as target-only and
        /// unsubscribes all of them.
        /// </summary>
        public ObservableCollection<ATTradeMonitorItem> SellMonitorItems
        {
            get { return GetValue(() => SellMonitorItems); }
            set { SetValue(() => SellMonitorItems, value); }
        }

        public int TargetTradingCount
        {
            get { return GetValue(() => TargetTradingCount); }
            set { SetValue(() => TargetTradingCount, value); }
        }
        public int TargetUnTradeCount
        {
            get { return GetValue(() => TargetUnTradeCount); }
            set { SetValue(() => TargetUnTradeCount, value); }
        }
        public int TargetSuspendedCount
        {
            get { return GetValue(() => TargetSuspendedCount); }
            set { SetValue(() => TargetSuspendedCount, value); }
        }

        public int CrossCount
        {
            get { return GetValue(() => CrossCount); }
            set { SetValue(() => CrossCount, value); }
        }

        public int TransferDetailTotalNumber
        {
            get { return GetValue(() => TransferDetailTotalNumber); }
            set { SetValue(() => TransferDetailTotalNumber, value); }
        }

        public int TransferTradingCount
        {
            get { return GetValue(() => TransferTradingCount); }
            set { SetValue(() => TransferTradingCount, value); }
        }
        public int TransferUnTradeCount
        {
            get { return GetValue(() => TransferUnTradeCount); }
            set { SetValue(() => TransferUnTradeCount, value); }
        }
        public int TransferSuspendedCount
        {
            get { return GetValue(() => TransferSuspendedCount); }
            set { SetValue(() => TransferSuspendedCount, value); }
        }

        /// <summary>
        /// Tri-state select-all for the target grid. true mirrors into TargetIsCheckAll and calls
        /// SelectAllTargetItems; false mirrors and calls ClearAllTargetItems; null only mirrors, leaving close
        /// state untouched. The equality guard keeps a repeated assignment from running these
        /// actions twice.
        /// </summary>
        public bool? TargetMonitorItemIsChecked
        {
            get { return GetValue(() => TargetMonitorItemIsChecked); }
            set
            {
                if (TargetMonitorItemIsChecked != value)
                {
                    SetValue(() => TargetMonitorItemIsChecked, value);

                    if (value == true)
                    {
                        TargetIsCheckAll = true;

                        SelectAllTargetItems();
                    }
                    else if (value == false)
                    {
                        TargetIsCheckAll = false;

                        ClearAllTargetItems();
                    }
                    else
                    {
                        TargetIsCheckAll = null;
                    }
                }
            }
        }

        public bool? TransferIsChecked
        {
            get { return GetValue(() => TransferIsChecked); }
            set
            {
                // Same guard as TargetMonitorItemIsChecked: only a real change calls OnCheckAll or
                // OnUncheckAll, and null is stored without calling either. Unlike the target flag,
                // no separate check-all value is mirrored.
                if (TransferIsChecked != value)
                {
                    SetValue(() => TransferIsChecked, value);

                    if (value == true)
                    {
                        OnCheckAll();
                    }
                    else if (value == false)
                    {
                        OnUncheckAll();
                    }
                }
            }
        }
        public bool? TargetIsCheckAll
        {
            // Both accessors pass IsCheckAll's selector, not their own, so this property and
            // IsCheckAll share one stored value; setting TargetIsCheckAll also changes what
            // IsCheckAll returns.
            get { return GetValue(() => IsCheckAll); }
            set
            {
                SetValue(() => IsCheckAll, value);
            }
        }
        /// <summary>
        /// Cleared by UnsubcribeSnapshot once the target-only quotes have been dropped.
        /// </summary>
        public bool isSubscribe
        {
            get { return GetValue(() => isSubscribe); }
            set { SetValue(() => isSubscribe, value); }
        }

        public bool TransferTimeIsShow
        {
            get { return GetValue(() => TransferTimeIsShow); }
            set { SetValue(() => TransferTimeIsShow, value); }
        }
        public bool IsFirstStart
        {
            get { return GetValue(() => IsFirstStart); }
            set { SetValue(() => IsFirstStart,value); }
        }
        public bool IsCloseFlag
        {
            get { return GetValue(() => IsCloseFlag); }
            set { SetValue(() => IsCloseFlag,value); }
        }
        

        private List<SpreadsInfo> InitChartData
        {
            get { return GetValue(() => InitChartData); }
            set { SetValue(() => InitChartData, value); }
        }
        #endregion

        #region internal property

        private readonly object DataSyncSellPortfolio;
        private readonly object DataSyncBuyPortfolio;
        private readonly object LockObj;

        /// <summary>
        /// 强制平仓触发系数
        /// </summary>
        private double _closeParam = 0;
        /// <summary>
        /// 平仓牌面价差
        /// </summary>
        private double _closeSpread = 0;
        /// <summary>
        /// 平仓触发时间
        /// </summary>
        private double _closeTime = 0;

        /// <summary>
        /// 卖篮子上次的行情快照
        /// </summary>
        private Dictionary<String, QuoteSnapshot> SellQuoteSnapshotDic;
        /// <summary>
        /// 买篮子上次的行情快照
        /// </summary>
        private Dictionary<String, QuoteSnapshot> BuyQuoteSnapshotDic;
        /// <summary>
        /// 卖篮子网格定位值
        /// </summary>
        private Dictionary<String, int> SellOffsetDic;
        /// <summary>
        /// 买篮子网格定位值
        /// </summary>
        private Dictionary<String, int> BuyOffsetDic;
        /// <summary>
        /// K线数据
        /// </summary>
        private Dictionary<string, IList<KLineInfo>> SellKLine;
        /// <summary>
        /// 买篮子K线数据
        /// </summary>
        private Dictionary<string, IList<KLineInfo>> BuyKLine;
        /// <summary>
        /// 卖篮子、买篮子成分股数量
        /// </summary>
        private Dictionary<string, int> PortfolioAmount;
        private Dictionary<string, int> JobsPortfolioAmount;
        /// <summary>
        /// 买篮子、卖篮子未成交市值变化
        /// </summary>
        private double BuyPotifolioMarketValue;
        private double SellPotifolioMarketValue;
        /// <summary>
        /// 当前行情时间
        /// </summary>
        private DateTime CurQuoteTime;

        private ObservableCollection<ATTradeMonitorItem> _allTargetMonitorItems;
        private ObservableCollection<ATTradeMonitorItem> _allSellMonitorItems;

        #endregion

        #region transfer steps
        /// <summary>
        /// Plain backing fields that start at 0 and are read and written through the paired Get and
        /// Set methods below. _spreadValue is the one fed by UpdatePrice_Ratio and read by
        /// GetCurrentSpread.
        /// </summary>
        private double _targetPriceValue;
        private double _sellPriceValue;
        private double _spreadValue;

        private double GetTargetPriceValue() { return _targetPriceValue; }
        private void SetTargetPriceValue(double value) { _targetPriceValue = value; }
        private double GetSellPriceValue() { return _sellPriceValue; }
        private void SetSellPriceValue(double value) { _sellPriceValue = value; }
        private double GetSpreadValue() { return _spreadValue; }
        private void SetSpreadValue(double value) { _spreadValue = value; }

        /// <summary>
        /// 买卖组合价格变化：行情推动的卖篮子/买篮子市值比成为当前价差
        /// </summary>
        private void UpdatePrice_Ratio(double ratio)
        {
            // The ratio is stored unchanged as the spread. GetCurrentSpread therefore returns
            // whatever ratio was passed last, or 0 before the first call; for example, a ratio of
            // 1.02 makes the current spread 1.02.
            SetSpreadValue(ratio);
        }

        /// <summary>
        /// 当前价差（非棘轮调仓时低于触发价差才下单）
        /// </summary>
        private double GetCurrentSpread()
        {
            return GetSpreadValue();
        }

        /// <summary>
        /// 调出篮子各成分股的K线，按证券代码
        /// </summary>
        private Dictionary<string, IList<KLineInfo>> GetSellMonitorDic()
        {
            // Sell rows are paired with SellKLine; the target side uses BuyKLine.
            return GetMonitorDic(SellMonitorItems, SellKLine);
        }

        /// <summary>
        /// 目标篮子各成分股的K线，按证券代码
        /// </summary>
        private Dictionary<string, IList<KLineInfo>> GetTargetMonitorDic()
        {
            return GetMonitorDic(TargetMonitorItems, BuyKLine);
        }

        private static Dictionary<string, IList<KLineInfo>> GetMonitorDic(ObservableCollection<ATTradeMonitorItem> items, Dictionary<string, IList<KLineInfo>> kLines)
        {
            // A null item list yields null, while a null K-line map yields an empty dictionary, so
            // callers get different results for the two cases.
            if (items == null) return null;
            var result = new Dictionary<string, IList<KLineInfo>>();
            if (kLines == null) return result;
            foreach (var item in items)
            {
                // The lookup key is StockCode, a dot, then the part of MarketCode before its first
                // dot: StockCode 600000 with MarketCode "X.Y" looks up "600000.X". The result is
                // keyed by bare StockCode. When two rows share a StockCode, only the first match
                // is kept. A row with a null MarketCode makes Split throw.
                IList<KLineInfo> histories;
                // K线按“代码.市场”保存，与GetSellPortfolioData、GetBuyPortfolioData一致
                if (kLines.TryGetValue(item.StockCode + "." + item.MarketCode.Split('.')[0], out histories) && !result.ContainsKey(item.StockCode))
                {
                    result.Add(item.StockCode, histories);
                }
            }
            return result;
        }

        /// <summary>
        /// 停止个股的真实交易
        /// </summary>
        private void StopStockTradeAlg(ATTradeMonitorItem item)
        {
            // The flag is set on every row passed in. The algo status changes only for rows that
            // already have a TradeMonitor, so a row without one is only flagged.
            item.StockNeedStop = true;
            if (item.TradeMonitor != null)
            {
                item.TradeMonitor.TradeStatus = AlgoTradeStatus.Stopped;
            }
        }

        /// <summary>
        /// 成交后更新调入组合结构：持仓市值按最新价重算
        /// </summary>
        private void UpdatePortfolioStructure()
        {
            UpdateIndex();
            CalculateExposure();
        }

        /// <summary>
        /// 开始调仓交易（后台）
        /// </summary>
        private void StartTransferring()
        {
            // A failed check ends the start here. The panel is restored through
            // OnShowStatus(false), and nothing is initialized, started or logged.
            if (!CheckTransferring())
            {
                OnShowStatus(false);
                return;
            }
            // 卖出计划不能超过持仓与可卖数量
            CheckSellPlanAgainstHold();
            CheckSellPlanAgainstEnable();
            // 交叉部分只在首次启动时直接过户，停止后再启动不重复记账
            bool firstStart = ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Default;
            try
            {
                InitStatus();
                InitParams();
                // Hedging is started and marked Transferring, and IsUpdateSnapshot is set, before
                // any trade manager is started.
                ParentMonitor.HedgingMonitorItem.StartHedgingMonitor();
                ParentMonitor.HedgingMonitorItem.tradeStatus = ATPortfolioTradeStatus.Transferring;
                IsUpdateSnapshot = true;
                // Each trade manager gets OnStart in collection order. If one throws, the
                // remaining managers, DoCalculation and the start log entry are all skipped.
                foreach (var tradeManager in TradeManager)
                {
                    tradeManager.OnStart();
                }
                if (firstStart)
                {
                    DoCalculation();
                }
                AlphaTrade.LogRegion.AddLog(ParentMonitor.Name + ":开始换仓", HSLogLevel.Info);
            }
            catch (Exception ex)
            {
                // Errors inside the try are only logged with the portfolio name. OnShowStatus is
                // not called on this path, and steps that already ran are not undone.
                AlphaTrade.LogRegion.AddLog(ParentMonitor.Name + ":" + ex.Message, HSLogLevel.Error);
            }
        }

        /// <summary>
        /// 撤销后退订目标篮子的行情（本组合自身的成分股保持订阅）
        /// </summary>
        private void UnsubcribeSnapshot()
        {
            // This early return leaves isSubscribe as it was when the target rows or the parent
            // monitor are missing.
            if (TargetMonitorItems == null || ParentMonitor == null) return;
            // Keeps only target stocks that the sell basket does not hold, matching on both
            // StockCode and MarketCode. For example, target {A, B} with sell {B} unsubscribes only
            // A. When SellMonitorItems is null, every target stock is taken.
            var codes = TargetMonitorItems
                .Where(t => SellMonitorItems == null || !SellMonitorItems.Any(s => s.StockCode == t.StockCode && s.MarketCode == t.MarketCode))
                .Select(t => new QuoteCode(t.StockCode, t.MarketCode)).ToList();
            // The adapter is called only with a non-empty list, but isSubscribe is cleared either
            // way.
            if (codes.Count > 0)
            {
                QuaberixContext.QuoteAdapter.Subscribe(codes, ParentMonitor, SubscribeType.Unsubscribe);
            }
            isSubscribe = false;
        }

        /// <summary>
        /// 调仓计算：调出计划、调仓明细与交叉、对冲手数
        /// </summary>
        private void Transferring(Action complete)
        {
            try
            {
                // First throws when no portfolio has the parent's Id; the catch below logs that,
                // and the remaining steps are skipped.
                var sellPortfolio = AlphaTrade.PortfolioManager.Portfolios.First(m => m.Id == ParentMonitor.Id);
                // The steps run in a fixed order: sell plan numbers, then sell data, then transfer
                // details and crossing, then the hedge plan amount, which is passed this monitor.
                // A throw at any step skips those after it.
                CalculateSellPlanNumber(sellPortfolio);
                InitSellData();
                CalculateTransferDetails();
                ParentMonitor.HedgingMonitorItem.CalculateTranferPlanAmount(this);
            }
            catch (Exception ex)
            {
                AlphaTrade.LogRegion.AddLog(ParentMonitor.Name + ":" + ex.Message, HSLogLevel.Error);
            }
            // complete runs after the try/catch, so the continuation fires even when a step failed
            // or the portfolio was not found; a null complete would throw here.
            complete();
        }

        /// <summary>
        /// 调仓计算结束：刷新对冲数据，恢复面板
        /// </summary>
        private void TransferringComplete()
        {
            // Hedging data is refreshed with the Transferring status before the panel is restored
            // with OnShowStatus(false).
            ParentMonitor.HedgingMonitorItem.SetHedgingData(ATPortfolioTradeStatus.Transferring);
            OnShowStatus(false);
        }
        #endregion
    }
}
