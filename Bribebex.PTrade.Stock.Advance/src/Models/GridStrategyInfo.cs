/*
 * Runs one grid-trading strategy for a single security, first building a position in bounded buy
 * chunks and then keeping one buy order below and one sell order above a benchmark price. Start
 * moves the strategy into Build or Trade. Orders go out through the GridTradeOrderRequired event,
 * and broker updates come back through HandleEntrustUpdate as deltas that adjust the pending,
 * filled and build counters. A fill in the Trade phase resets the benchmark to the fill price,
 * steps GridCount, cancels this trader's open orders and places a new pair. During Build a
 * background loop cancels orders older than WithdrawDelay, and each cancelled or completed build
 * order triggers the next chunk until the target amount is reached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using TORREBEX.Log;

using QUABERIX.Common.Models;

using Newtonsoft.Json;

using Bribebex.PTrade.Algorithm;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 网格交易策略运行时信息，包含实时的算法中间状态和交易状态。
    /// </summary>
    public class GridStrategyInfo : BindableBase, IGridTradeInfo
    {
        #region 属性

        /// <summary>
        /// Created by StartCancel and read by the DoCancel loop and StopCancel, so StartCancel must
        /// run before either of them.
        /// </summary>
        CancellationTokenSource cts;

        /// <summary>
        /// 用于显示日志的日志对象。
        /// </summary>
        [JsonIgnore]
        public ILogPlugin LogPlugin { get; set; }

        /// <summary>
        /// 行情快照。
        /// </summary>
        [JsonIgnore]
        protected QuoteSnapshot Snapshot { get; set; }

        /// <summary>
        /// 交易ID。
        /// </summary>
        public string TradeId { get; private set; }

        /// <summary>
        /// 交易账号。
        /// </summary>
        public string FundAccount { get; set; }

        /// <summary>
        /// 证券市场代码。
        /// </summary>
        public string MarketCode
        {
            // The bound properties below store their values through the base class
            // GetValue/SetValue pair rather than in fields; members marked JsonIgnore are runtime
            // counters rebuilt from order updates, not saved.
            get { return GetValue(() => MarketCode); }
            set { SetValue(() => MarketCode, value); }
        }

        /// <summary>
        /// 交易市场类型。
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// 证券代码。
        /// </summary>
        public string TradeCode
        {
            get { return GetValue(() => TradeCode); }
            set { SetValue(() => TradeCode, value); }
        }

        /// <summary>
        /// 标的名称。
        /// </summary>
        public string TradeName
        {
            get { return GetValue(() => TradeName); }
            set { SetValue(() => TradeName, value); }
        }

        /// <summary>
        /// 交易类型。
        /// </summary>
        public GridTradeClass TradeClass
        {
            get { return GetValue(() => TradeClass); }
            set { SetValue(() => TradeClass, value); }
        }

        /// <summary>
        /// 交易状态。
        /// </summary>
        public GridTradeStatus TradeStatus
        {
            get { return GetValue(() => TradeStatus); }
            set { SetValue(() => TradeStatus, value); }
        }

        /// <summary>
        /// 当前交易进程，决定该委托是用于建仓还是交易。
        /// </summary>
        public GridTradeProgress TradeProgress
        {
            get { return GetValue(() => TradeProgress); }
            set { SetValue(() => TradeProgress, value); }
        }

        /// <summary>
        /// 标的的1倍多头持仓。
        /// </summary>
        [JsonIgnore]
        public int LongHoldAmount
        {
            get { return GetValue(() => LongHoldAmount); }
            set { SetValue(() => LongHoldAmount, value); }
        }

        /// <summary>
        /// 标的的1倍空头持仓。
        /// </summary>
        [JsonIgnore]
        public int ShortHoldAmount
        {
            get { return GetValue(() => ShortHoldAmount); }
            set { SetValue(() => ShortHoldAmount, value); }
        }

        /// <summary>
        /// 标的的真实多头持仓。
        /// </summary>
        [JsonIgnore]
        public int LongEnableAmount
        {
            get { return GetValue(() => LongEnableAmount); }
            set { SetValue(() => LongEnableAmount, value); }
        }

        /// <summary>
        /// 标的的真实空头持仓。
        /// </summary>
        [JsonIgnore]
        public int ShortEnableAmount
        {
            get { return GetValue(() => ShortEnableAmount); }
            set { SetValue(() => ShortEnableAmount, value); }
        }

        /// <summary>
        /// 最新成交价。
        /// </summary>
        public double LastPrice
        {
            get { return GetValue(() => LastPrice); }
            set { SetValue(() => LastPrice, value); }
        }

        /// <summary>
        /// 正在买入的委托量
        /// </summary>
        [JsonIgnore]
        public int BuyOrderAmount
        {
            // Raised by Entrust when an order is sent and lowered by update deltas or
            // UpdateEntrustWhenFailed; Build treats any positive value as an open build order and
            // places nothing new.
            get { return GetValue(() => BuyOrderAmount); }
            set { SetValue(() => BuyOrderAmount, value); }
        }

        /// <summary>
        /// 正在卖出的委托量
        /// </summary>
        [JsonIgnore]
        public int SellOrderAmount
        {
            get { return GetValue(() => SellOrderAmount); }
            set { SetValue(() => SellOrderAmount, value); }
        }

        /// <summary>
        /// 当日买入成功的委托量
        /// </summary>
        [JsonIgnore]
        public int BuyBusinessAmount
        {
            get { return GetValue(() => BuyBusinessAmount); }
            set { SetValue(() => BuyBusinessAmount, value); }
        }

        /// <summary>
        /// 当日卖出成功的委托量
        /// </summary>
        [JsonIgnore]
        public int SellBusinessAmount
        {
            get { return GetValue(() => SellBusinessAmount); }
            set { SetValue(() => SellBusinessAmount, value); }
        }

        /// <summary>
        /// 当日买入成功的委托金额。
        /// </summary>
        [JsonIgnore]
        public double BuyBusinessBalance
        {
            get { return GetValue(() => BuyBusinessBalance); }
            set { SetValue(() => BuyBusinessBalance, value); }
        }

        /// <summary>
        /// 当日卖出成功的委托金额。
        /// </summary>
        [JsonIgnore]
        public double SellBusinessBalance
        {
            get { return GetValue(() => SellBusinessBalance); }
            set { SetValue(() => SellBusinessBalance, value); }
        }

        /// <summary>
        /// 当日浮动盈亏。
        /// </summary>
        [JsonIgnore]
        public double Profit
        {
            get { return GetValue(() => Profit); }
            set { SetValue(() => Profit, value); }
        }

        /// <summary>
        /// 建仓前的持仓量
        /// </summary>
        public int HisHoldAmount
        {
            // Valued at the previous close in CalcProfit as the starting holding that profit is
            // measured against.
            get { return GetValue(() => HisHoldAmount); }
            set { SetValue(() => HisHoldAmount, value); }
        }

        /// <summary>
        /// 建仓前的持仓金额
        /// </summary>
        public double HisHoldBalance
        {
            get { return GetValue(() => HisHoldBalance); }
            set { SetValue(() => HisHoldBalance, value); }
        }

        /// <summary>
        /// 建仓前的盈亏
        /// </summary>
        public double HisProfit
        {
            get { return GetValue(() => HisProfit); }
            set { SetValue(() => HisProfit, value); }
        }

        /// <summary>
        /// 是否需要移动网格
        /// </summary>
        protected bool NeedMove { get; private set; }

        /// <summary>
        /// 正在买入的委托编号
        /// </summary>
        public string BuyEntrustNo { get; set; }

        /// <summary>
        /// 正在卖出的委托编号
        /// </summary>
        public string SellEntrustNo { get; set; }

        /// <summary>
        /// 建仓时的累积量
        /// </summary>
        [JsonIgnore]
        public int BuildAmount { get; set; }

        /// <summary>
        /// 建仓时的累积金额
        /// </summary>
        [JsonIgnore]
        public double BuildBalance { get; set; }

        /// <summary>
        /// 历史建仓时的累积量
        /// </summary>
        public int HisBuildAmount { get; set; }

        /// <summary>
        /// 历史建仓时的累积金额
        /// </summary>
        public double HisBuildBalance { get; set; }

        /// <summary>
        /// 重挂的买入委托量
        /// </summary>
        public int ReBuyAmount { get; set; }

        /// <summary>
        /// 重挂的买入委托价格
        /// </summary>
        public double ReBuyPrice { get; set; }

        /// <summary>
        /// 重挂的卖出委托量
        /// </summary>
        public int ReSellAmount { get; set; }

        /// <summary>
        /// 重挂的卖出委托价格
        /// </summary>
        public double ReSellPrice { get; set; }

        /// <summary>
        /// 网格交易的基准价格
        /// </summary>
        public double BenchmarkPrice { get; set; }

        /// <summary>
        /// 网格计数
        /// </summary>
        public int GridCount { get; set; }

        /// <summary>
        /// 策略参数
        /// </summary>
        public GridStrategyParameter Parameter { get; set; }

        /// <summary>
        /// 获取当前交易者所有委托的函数
        /// </summary>
        [JsonIgnore]
        public Func<string, IEnumerable<GridTradeEntrust>> GetOrders { get; set; }

        #endregion

        #region 构造函数


        /// <summary>
        /// 实例化 <see cref="GridStrategyInfo"/> 对象。
        /// </summary>
        /// <param name="tradeId">交易ID，用于标识交易者。</param>
        /// <summary>
        /// A new GridStrategyInfo created from the screen gets a fresh id; a saved one keeps its own.
        /// </summary>
        public GridStrategyInfo() : this(Guid.NewGuid().ToString("N"))
        {
        }

        /// <summary>
        /// Used when deserializing so a saved strategy keeps its TradeId; the parameterless
        /// constructor generates a new one instead.
        /// </summary>
        [JsonConstructor]
        public GridStrategyInfo(string tradeId)
        {
            TradeId = tradeId;
        }
        #endregion

        #region 交易逻辑

        /// <summary>
        /// Carries both new orders (EntrustType '0') and cancels (EntrustType '2'); handlers do the
        /// actual sending, and a failed send is expected to be reported back through
        /// UpdateEntrustWhenFailed.
        /// </summary>
        internal event ExecuteOrderEventHandler GridTradeOrderRequired;

        /// <summary>
        /// LogPlugin must be assigned before any trading method runs, because every log line passes
        /// through here with the security code as a prefix.
        /// </summary>
        private void Log(string msg, HSLogLevel level = HSLogLevel.Info)
        {
            LogPlugin.AddLog($"{TradeCode}：{msg}", level);
        }

        /// <summary>
        /// 开始建仓操作，策略会循环重报委托，直到买入或卖出委托量大于最小下单数量或已撤。
        /// </summary>
        private void Build()
        {
            //启动建仓
            if (BuyOrderAmount > 0)
            {
                //如果已有建仓委托则返回
                return;
            }
            // Remaining target is BuyAmount minus what this session and earlier sessions already
            // built, e.g. 10000 - 3000 - 2000 = 5000 shares still to buy.
            int buildAmount = Parameter.BuyAmount - BuildAmount - HisBuildAmount;
            // A remainder below MinAmount cannot be ordered, so the build counts as complete and
            // control passes to the grid.
            if (buildAmount < Parameter.MinAmount)
            {
                TradeProgress = GridTradeProgress.Trade;
                Log($"已建仓成功", HSLogLevel.Info);
                // Stops the delayed-cancel loop, which only runs during building.
                StopCancel();
                // The benchmark is the average build cost across both sessions, e.g. (30000 +
                // 20500) / (3000 + 2000) = 10.1, rounded to the price step.
                var price = (BuildBalance + HisBuildBalance) / (BuildAmount + HisBuildAmount);
                BenchmarkPrice = Utility.Round(price, Parameter.PriceStep, RoundType.Round);
                Trade();
                return;
            }
            if (buildAmount > Parameter.MaxAmount)
            {
                // An oversized remainder is capped at MaxAmount minus MinAmount, floored to
                // AmountStep, so each chunk stays within the allowed order size.
                buildAmount = Utility.Round(Parameter.MaxAmount - Parameter.MinAmount, Parameter.AmountStep, RoundType.Floor);
            }
            else
            {
                buildAmount = Utility.Round(buildAmount, Parameter.AmountStep, RoundType.Floor);
            }
            // Price comes from the quote level chosen by BuyHandicap plus its offset, so Snapshot
            // must already hold a quote for this security.
            double buildPrice = QuoteHelper.GetHandicapPrice(Snapshot, Parameter.BuyHandicap,
                EntrustBS.Buy, OffsetType.None, Parameter.BuyHandicapOffset, Parameter.PriceStep);
            Entrust('1', buildAmount, buildPrice);
        }

        /// <summary>
        /// 开始交易操作
        /// </summary>
        private void Trade()
        {
            // With NeedMove false and an order still open on either side, the existing orders stay
            // in place; after a fill NeedMove is true and the grid is always rebuilt.
            if (!NeedMove)
            {
                if (BuyOrderAmount > 0 || SellOrderAmount > 0)
                {
                    //不需要移动网格时，保留原有的委托
                    return;
                }
            }
            MoveGrid();
        }

        private void StartCancel()
        {
            cts = new CancellationTokenSource();
            // The continuation runs when the loop ends, and OnError logs the exception if the loop
            // threw.
            Task.Factory.StartNew(DoCancel, cts.Token).ContinueWith(OnError);
        }



        private void StopCancel()
        {
            cts.Cancel();
        }
        #region 撤单线程
        /// <summary>
        /// 撤单
        /// </summary>
        private void DoCancel()
        {
            // 判断是否启用延时撤单
            while (!cts.IsCancellationRequested)
            {
                if (Parameter.WithdrawDelay > 0)
                {
                    var orders = GetOrders(TradeId);
                    if (orders != null)
                    {
                        foreach (var order in orders)
                        {
                            // Dividing by 1000 turns EntrustTime into the form handed to
                            // AlgorithmHelper.AddSeconds, whose result is compared below with the
                            // current clock as an HHmmss integer.
                            var tempTS = order.EntrustTime / 1000;

                            int CancelTS = AlgorithmHelper.AddSeconds(tempTS, (int)Parameter.WithdrawDelay);

                            // An order past its deadline receives a cancel request on every 500 ms
                            // pass for as long as GetOrders still returns it.
                            if (int.Parse(DateTime.Now.ToString("HHmmss")) >= CancelTS)
                            {
                                EntrustCancel(order);
                            }
                        }
                    }
                }
                Thread.Sleep(500);
            }
        }

        #endregion
        /// <summary>
        /// 处理重挂委托
        /// </summary>
        private void HandleReEntrust()
        {
            // Repeats the orders saved in the ReSell/ReBuy fields, clearing each after it is sent;
            // clearing NeedMove lets Trade keep these orders instead of cancelling them and
            // rebuilding the grid.
            if (ReSellAmount >= Parameter.MinAmount)
            {
                Entrust('2', ReSellAmount, ReSellPrice);
                ReSellAmount = 0;
                ReSellPrice = 0;
                NeedMove = false;
            }

            if (ReBuyAmount >= Parameter.MinAmount)
            {
                Entrust('1', ReBuyAmount, ReBuyPrice);
                ReBuyAmount = 0;
                ReBuyPrice = 0;
                NeedMove = false;
            }
        }

        private void MoveGrid()
        {
            // Nothing is cancelled or sent while the strategy is not Running.
            if (TradeStatus != GridTradeStatus.Running)
            {
                //必须先查询委托并撤单，确认已经撤单才能发送新的委托。
                return;
            }

            // Cancel requests for every open order go out first, and the new pair is then sent at
            // once.
            CancelAllOrders();
            // GridCount falls by one on each sell fill, so with GridLimit 3 a run of three sells
            // brings it to -3, 3 + (-3) = 0 is below 1, and no further sell is placed.
            if (Parameter.GridLimit + GridCount < 1)
            {
                //超过网格上限不能再涨了
                Log($"超过网格上限，{-GridCount}格内不再买入", HSLogLevel.Warn);
            }
            else
            {
                // Sell side sits one grid step above the benchmark.
                double price = CalcPrice('2');
                int amount = CalcAmount('2', price);
                Entrust('2', amount, price);
            }

            // GridCount rises by one on each buy fill, so with GridLimit 3 it reaches 3 after
            // three buys, 3 - 3 = 0 is below 1, and no further buy is placed.
            if (Parameter.GridLimit - GridCount < 1)
            {
                //超过网格下限不再跌了
                Log($"超过网格下限，{GridCount}格内不再卖出", HSLogLevel.Warn);
                return;
            }
            else
            {
                // Buy side sits one grid step below the benchmark.
                double price = CalcPrice('1');
                int amount = CalcAmount('1', price);
                Entrust('1', amount, price);
            }
        }

        /// <summary>
        /// Sends a cancel for every order GetOrders returns for this TradeId, regardless of side or
        /// status; a null result sends nothing.
        /// </summary>
        private void CancelAllOrders()
        {
            var orders = GetOrders(TradeId);
            if (orders == null)
            {
                return;
            }
            foreach (var order in orders)
            {
                EntrustCancel(order);
            }
        }

        /// <summary>
        /// The grid step is either GridValue price ticks, e.g. 0.01 * 5 = 0.05, or GridPercent of
        /// the benchmark rounded to PriceStep; with benchmark 10.00 and a 0.05 step, a buy is
        /// priced at 9.95 and a sell at 10.05.
        /// </summary>
        private double CalcPrice(char bs)
        {
            double gridPrice = 0;
            if (Parameter.GridValueType == GridValueType.Value)
            {
                gridPrice = Parameter.PriceStep * Parameter.GridValue;
            }
            else
            {
                gridPrice = Utility.Round(BenchmarkPrice * Parameter.GridPercent, Parameter.PriceStep, RoundType.Round);
            }
            double price = BenchmarkPrice;
            if (bs == '1')
            {
                price -= gridPrice;
            }
            else
            {
                price += gridPrice;
            }
            // Rounding to 4 decimals keeps double arithmetic noise out of the order price.
            return Math.Round(price, 4);
        }

        private int CalcAmount(char bs, double price)
        {
            int amount = 0;
            // In Amount mode a sell is reduced by ReserveRatio, e.g. OrderAmount 1000 with ratio
            // 0.2 gives 800 before rounding to AmountStep, while a buy uses the full amount.
            if (Parameter.OrderAmountMode == OrderAmountMode.Amount)
            {
                amount = Parameter.OrderAmount;
                if (bs == '2')
                {
                    //根据预留比例减去预留量
                    amount = (int)(amount * (1 - Parameter.ReserveRatio));
                }
                amount = Utility.Round(amount, Parameter.AmountStep, RoundType.Round);
            }
            else
            {
                // In balance mode the cash figure is turned into shares at the order price, e.g.
                // 10000 / 9.95 truncates to 1005 before rounding to AmountStep; a sell again uses
                // only the unreserved share of the balance.
                double blance = Parameter.OrderBalance;
                if (bs == '2')
                {
                    //根据预留比例减去预留金额
                    blance *= 1 - Parameter.ReserveRatio;
                }
                amount = Utility.Round((int)(blance / price), Parameter.AmountStep, RoundType.Round);
            }
            return amount;
        }

        /// <summary>
        /// 发送委托
        /// </summary>
        private void Entrust(char bs, int amount, double price)
        {
            // An amount of zero or less, for example after step rounding, is logged at debug level
            // and nothing is sent or counted.
            if (amount <= 0)
            {
                Log($"交易量{amount}小于申报支持的最小数量", HSLogLevel.Debug);
                return;
            }
            // The pending amount is raised before the event fires so a failed send can be reversed
            // through UpdateEntrustWhenFailed.
            if (bs == '1')
            {
                BuyOrderAmount += amount;
            }
            else
            {
                SellOrderAmount += amount;
            }
            GridTradeOrder order = new GridTradeOrder();
            order.TradeId = TradeId;
            order.EntrustType = '0';
            order.ExchangeType = ExchangeType;
            order.StockCode = TradeCode;
            order.EntrustBS = bs;
            order.EntrustAmount = amount;
            order.EntrustPrice = price;
            // Raised synchronously, so handlers run before the trade is logged; with no subscriber
            // the order is counted as pending but never sent.
            GridTradeOrderRequired?.Invoke(this, new GridTradeOrderEventArgs(order));
            if (order.EntrustBS == '1')
            {
                Log($"买入{order.EntrustAmount}@{order.EntrustPrice}", HSLogLevel.Info);
            }
            else
            {
                Log($"卖出{order.EntrustAmount}@{order.EntrustPrice}", HSLogLevel.Info);
            }
        }

        private void EntrustCancel(GridTradeEntrust entrust)
        {
            GridTradeOrder order = new GridTradeOrder();
            order.TradeId = TradeId;
            order.EntrustType = '2';
            order.ExchangeType = entrust.ExchangeType;
            order.EntrustNo = entrust.EntrustNo;
            GridTradeOrderRequired?.Invoke(this, new GridTradeOrderEventArgs(order));
            // Only the part of the entrust number before the first '&' is shown in the log.
            Log($"撤单{order.EntrustNo?.Split('&')[0]}", HSLogLevel.Info);
        }

        /// <summary>
        /// 根据状态变化更新内存中的状态
        /// </summary>
        /// <param name="bs">买卖方向</param>
        /// <param name="orderAmount">委托量的变化</param>
        /// <param name="businessAmount">成交量的变化</param>
        /// <param name="businessBalance">成交金额的变化</param>
        private void UpdateOrderentrustAmount(char bs,
            int orderAmount,
            int businessAmount, double businessBalance)
        {
            // Used only in the Trade phase; during Build the counters are updated directly in
            // HandleEntrustUpdate and ResumeTradeProgress.
            if (bs == '1')
            {
                BuyOrderAmount += orderAmount;
                BuyBusinessAmount += businessAmount;
                BuyBusinessBalance += businessBalance;
            }
            else
            {
                SellOrderAmount += orderAmount;
                SellBusinessAmount += businessAmount;
                SellBusinessBalance += businessBalance;
            }
        }

        /// <summary>
        /// 计算交易盈亏：历史证券余额+当前证券余额-历史交易买入的金额+交易卖出的金额-历史证券金额=交易盈亏
        /// </summary>
        private void CalcProfit()
        {
            // Skipped until a quote with a non-zero last price has arrived, so Profit keeps its
            // previous value until then.
            if (Snapshot == null || Snapshot.LastPrice == 0)
            {
                return;
            }

            // Worked case with Multiplier 1: holding 1000 at previous close 10 gives 10000; buying
            // 200 for 2060 and last price 10.5 gives 1200 * 10.5 = 12600, so Profit = 0 - 2060 +
            // 12600 - 10000 = 540.
            double hisHoldBalance = HisHoldAmount * Parameter.Multiplier * (double)Snapshot.PreClose;
            double holdBalance = (HisHoldAmount + BuyBusinessAmount - SellBusinessAmount) * Parameter.Multiplier * (double)Snapshot.LastPrice;
            Profit = SellBusinessBalance - BuyBusinessBalance + holdBalance - hisHoldBalance;
        }

        public void Start()
        {
            // Calling Start while already Running has no effect.
            if (TradeStatus != GridTradeStatus.Running)
            {
                // Only a Ready strategy chooses its phase here; a strategy restored in Build or
                // Trade keeps that phase.
                if (TradeProgress == GridTradeProgress.Ready)
                {
                    if (Parameter.AutoBuildPosition)
                    {
                        TradeProgress = GridTradeProgress.Build;
                    }
                    else
                    {
                        //如果不需要建仓则直接开始交易
                        TradeProgress = GridTradeProgress.Trade;
                    }
                }
                if (TradeProgress == GridTradeProgress.Build)
                {
                    string msg = $"开始建仓{Parameter.BuyAmount}股";
                    int totalCount = BuildAmount + HisBuildAmount;
                    if (totalCount > 0)
                    {
                        msg += $"，已建仓{totalCount}股";
                    }
                    Log(msg, HSLogLevel.Info);
                    // Running must be set before Build runs, because later build steps triggered
                    // from HandleEntrustUpdate only continue while Running.
                    TradeStatus = GridTradeStatus.Running;
                    // The delayed-cancel loop is started only for the Build phase.
                    StartCancel();
                    Build();
                    return;
                }
                // Without a saved benchmark the latest price is used; if no quote has arrived yet
                // the start is refused and the status stays unchanged.
                if (BenchmarkPrice <= 0)
                {
                    if (LastPrice <= 0)
                    {
                        Log("基准价格小于等于0，不能启动交易", HSLogLevel.Error);
                        return;
                    }
                    BenchmarkPrice = LastPrice;
                }
                Log("开始交易", HSLogLevel.Info);
                // Set before Trade because MoveGrid does nothing unless the strategy is Running.
                TradeStatus = GridTradeStatus.Running;
                // Restored orders are posted first, so Trade keeps them unless they came to
                // nothing.
                HandleReEntrust();
                Trade();
            }
        }

        public void Stop()
        {
            if (TradeStatus == GridTradeStatus.Running)
            {
                TradeStatus = GridTradeStatus.Stopped;
                // The cancel loop runs only while building, so it is stopped only when stopping in
                // that phase.
                if (TradeProgress == GridTradeProgress.Build)
                {
                    StopCancel();
                }
                Log("交易已经停止", HSLogLevel.Info);
            }
        }

        public void HandleSnapshot(QuoteSnapshot snapshot)
        {
            // Quotes for other securities are ignored, so one feed can be passed to every
            // strategy.
            if (snapshot.MarketCode == MarketCode && snapshot.ProdCode == TradeCode)
            {
                Snapshot = snapshot;
                LastPrice = (double)snapshot.LastPrice;
                CalcProfit();
            }
        }

        /// <summary>
        /// Reverses the pending amount that Entrust added for an order that could not be sent.
        /// </summary>
        public void UpdateEntrustWhenFailed(GridTradeOrder order)
        {
            if (order.EntrustBS == '1')
            {
                BuyOrderAmount -= order.EntrustAmount;
            }
            else
            {
                SellOrderAmount -= order.EntrustAmount;
            }
        }

        public void HandleEntrustUpdate(GridTradeEntrust oldEntrust, GridTradeEntrust newEntrust)
        {
            int orderAmount = 0;
            int businessAmount = 0;
            if (newEntrust == null)
            {
                throw new ArgumentNullException(nameof(newEntrust));
            }
            //记录新委托登记时的交易进程
            newEntrust.TradeProgress = TradeProgress;
            double businessBalance;
            // The first time an entrust is seen, its number becomes the current buy or sell order,
            // and its whole state is turned into deltas as if starting from zero.
            if (oldEntrust == null)
            {
                if (newEntrust.EntrustBS == '1')
                {
                    BuyEntrustNo = newEntrust.EntrustNo;
                }
                else
                {
                    SellEntrustNo = newEntrust.EntrustNo;
                }
                // For statuses '5', '6', '8' or '9' the entire entrusted amount leaves the pending
                // count; otherwise only the filled part does, e.g. 1000 entrusted and 300 filled
                // reduces pending by 300.
                if (newEntrust.EntrustStatus == '5' || newEntrust.EntrustStatus == '6' || newEntrust.EntrustStatus == '8' || newEntrust.EntrustStatus == '9')
                {
                    //已经撤单的委托成交量记为负的委托量
                    orderAmount = -newEntrust.EntrustAmount;
                }
                else
                {
                    orderAmount = -newEntrust.BusinessAmount;
                }
                businessAmount = newEntrust.BusinessAmount;
                businessBalance = newEntrust.BusinessBalance;
            }
            else
            {
                // Later updates apply only the change since the previous snapshot, so counters are
                // never added twice for the same fill.
                orderAmount = newEntrust.OrderAmount - oldEntrust.OrderAmount;
                businessAmount = newEntrust.BusinessAmount - oldEntrust.BusinessAmount;
                businessBalance = newEntrust.BusinessBalance - oldEntrust.BusinessBalance;
            }
            if (TradeProgress == GridTradeProgress.Trade)
            {
                UpdateOrderentrustAmount(newEntrust.EntrustBS,
                       orderAmount, businessAmount, businessBalance);
                CalcProfit();
                // On status '8' the average fill price, BusinessBalance divided by BusinessAmount,
                // becomes the new benchmark, and the grid is cancelled and rebuilt around it.
                if (newEntrust.EntrustStatus == '8')
                {
                    var side = newEntrust.EntrustBS == '1' ? "买入" : "卖出";
                    double businessPrice = Math.Round(newEntrust.BusinessBalance / newEntrust.BusinessAmount, Parameter.Precision);
                    Log($"{side}成交价{businessPrice}", HSLogLevel.Info);
                    HandleWhenOrderFinished(businessPrice, newEntrust.EntrustBS);
                    MoveGrid();
                }
            }
            else if (TradeProgress == GridTradeProgress.Build)
            {
                // Build orders are always buys, so only the buy pending amount is adjusted; fills
                // add to the totals that Build uses for its remainder and average price.
                BuyOrderAmount += orderAmount;
                BuildAmount += businessAmount;
                BuildBalance += businessBalance;
                // After Stop, counters still follow the broker but no new build chunk is placed.
                if (TradeStatus != GridTradeStatus.Running)
                {
                    return;
                }
                // A cancelled or completed build order triggers the next chunk, e.g. a 1000-share
                // order first seen at status '8' brings BuyOrderAmount to 0 and BuildAmount up by
                // 1000, so Build can proceed.
                if (newEntrust.EntrustStatus == '5' || newEntrust.EntrustStatus == '6' || newEntrust.EntrustStatus == '8' || newEntrust.EntrustStatus == '9')
                {
                    Build();
                }
            }
        }

        /// <summary>
        /// Clears the tracked entrust numbers and any pending re-posts, and sets NeedMove so the
        /// next Trade cancels and rebuilds instead of keeping the old orders.
        /// </summary>
        public void HandleWhenOrderFinished(double businessPrice, char bs)
        {
            BuyEntrustNo = null;
            SellEntrustNo = null;
            ReBuyAmount = 0;
            ReSellAmount = 0;
            NeedMove = true;
            // Fill price 10.047 with step 0.01 becomes the benchmark rounded to the price step; a
            // buy fill moves GridCount up one step and a sell fill moves it down.
            BenchmarkPrice = Utility.Round(businessPrice, Parameter.PriceStep, RoundType.Round);
            if (bs == '1')
            {
                GridCount++;
            }
            else
            {
                GridCount--;
            }
        }

        /// <summary>
        /// 恢复交易进程的状态
        /// </summary>
        public void ResumeTradeProgress(GridTradeEntrust entrust)
        {
            // Replays one stored entrust's full amounts into the counters, used when rebuilding
            // state rather than applying a delta.
            int orderAmount = entrust.OrderAmount;
            int businessAmount = entrust.BusinessAmount;
            double businessBalance = entrust.BusinessBalance;
            if (TradeProgress == GridTradeProgress.Trade)
            {
                UpdateOrderentrustAmount(entrust.EntrustBS,
                       orderAmount, businessAmount, businessBalance);
            }
            else if (TradeProgress == GridTradeProgress.Build)
            {
                BuildAmount += businessAmount;
                BuildBalance += businessBalance;
                BuyOrderAmount += orderAmount;
            }
            // Only the orders recorded as current buy or sell can rebase the grid; status '8' on
            // them applies the average fill price just as a live fill would.
            if (entrust.EntrustNo == BuyEntrustNo || entrust.EntrustNo == SellEntrustNo)
            {
                if (entrust.EntrustStatus == '8')
                {
                    HandleWhenOrderFinished(entrust.BusinessBalance / entrust.BusinessAmount, entrust.EntrustBS);
                }
            }
        }

        private void OnError(Task preTask)
        {
            // Logs the full exception text when the cancel loop ended by throwing; a normal end
            // after StopCancel logs nothing.
            if (preTask.IsFaulted)
            {
                Log($"撤单失败，{Bribebex.Core.ExceptionHelper.ToFullString(preTask.Exception)}", HSLogLevel.Error);
            }
        }
        #endregion
    }
}
