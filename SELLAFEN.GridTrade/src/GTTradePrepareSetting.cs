/*
 * Holds the settings of one grid-trading batch as bindable properties on an Editor dialog and
 * turns them into a ladder of grid prices and order sizes from live quote data. Init is the main
 * calculation path: it reads the last price, sets the tick size and contract multiplier from the
 * underlying type, derives the reference price PriceOffset, builds GridValueList around it, and
 * then sizes orders in OrderHander from the grid counts that GetGridValueList has just written.
 * OnOK runs Validate, which checks the trading account for the code through CheckAccount and its
 * two logon helpers. For new entries, Validate also reruns the calculation through
 * CheckPriceOffset and can reject a code that is already monitored before it sets DialogResult.
 * Almost every quote call reads MonitorCode and the first dot-separated part of MarketCode, so
 * both must be set before Init or Validate runs. Quotes come from QuaberixContext.QuoteAdapter,
 * and problems are shown through the container's MessageBox.
 */
using DevExpress.Xpf.Editors;
using SELLAFEN.DataCenter;
using SELLAFEN.CalculateManager;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace SELLAFEN.GridTrade
{
    public partial class GTTradePrepareSetting : Editor
    {


        #region -- 推送指标  --

        /// <summary>
        /// Sell-side order direction. The constructor starts it at Default, and
        /// SelectionChangedCommand switches it to Close when the chosen code maps to the Stock or
        /// Option type.
        /// </summary>
        public GridTradeOrderDirection SellDirection
        {
            get
            {
                return GetValue(() => SellDirection);
            }
            set { SetValue(() => SellDirection, value); }
        }


        /// <summary>
        /// Buy-side counterpart of SellDirection; the same selection rule sets it to Build, and
        /// Clone copies both together.
        /// </summary>
        public GridTradeOrderDirection BuyDirection
        {
            get
            {
                return GetValue(() => BuyDirection);
            }
            set { SetValue(() => BuyDirection, value); }
        }

        /// <summary>
        /// 推送 禁止操作界面数据
        /// </summary>
        public bool isStart
        {
            // The constructor sets this to true. Validate runs its code, type, price, bound and
            // grid-value checks on new entries only while it is true.
            get
            {
                return GetValue(() => isStart);
            }
            set { SetValue(() => isStart, value); }
        }

        /// <summary>
        /// 监视代码
        /// </summary>
        public string MonitorCode
        {
            get
            {
                return GetValue(() => MonitorCode);
            }
            set
            {
                // A null or empty value, or one equal to the current value, is ignored, so the
                // code can't be cleared through this setter; CheckAccount calls SetValue directly
                // when it has to blank it.
                if (MonitorCode != value && !string.IsNullOrEmpty(value))
                {
                    SetValue(() => MonitorCode, value);
                }
            }
        }

        /// <summary>
        /// 监视代码名称
        /// </summary>
        public string StockName
        {
            get
            {
                return GetValue(() => StockName);
            }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// 市场代码
        /// </summary>
        public string MarketCode
        {
            get
            {
                // Each quote call in this class except the two in InitContractInfo splits this on
                // '.' and passes the first part as the market, so a null value makes those calls
                // throw; the futures and stock-option branches of InitContractInfo pass the whole
                // string.
                return GetValue(() => MarketCode);
            }
            set { SetValue(() => MarketCode, value); }
        }


        /// <summary>
        /// 反手
        /// </summary>
        public OrderAmout ReverseAmount
        {
            get
            {
                return GetValue(() => ReverseAmount);
            }
            set { SetValue(() => ReverseAmount, value); }
        }


        /// <summary>
        /// 证券类型 ：A股、ETF、期货、期权
        /// </summary>
        public UnderlyingTypeEnum UnderlyingCodeType
        {
            get
            {
                // Chooses the tick size and multiplier in InitContractInfo and the account
                // Validate requires. SelectionChangedCommand sets it from the market filters, and
                // the logon helpers overwrite it when the code matches a futures or option
                // contract.
                return GetValue(() => UnderlyingCodeType);
            }
            set { SetValue(() => UnderlyingCodeType, value); }
        }


        /// <summary>
        /// 是否移仓换月
        /// true移仓换月
        /// </summary>
        public bool IsLockedPosition
        {
            get
            {
                return GetValue(() => IsLockedPosition);
            }
            set { SetValue(() => IsLockedPosition, value); }
        }


        /// <summary>
        /// 买入成交额
        /// </summary>
        public double? BuyAmount
        {
            get
            {
                return GetValue(() => BuyAmount);
            }
            set
            {
                // An entered 0 is stored as null, so zero and "no amount" read back the same way.
                if (value == 0)
                    value = null;
                SetValue(() => BuyAmount, value);
            }
        }

        /// <summary>
        /// 卖出成交额
        /// </summary>
        public double? SellAmount
        {
            get
            {
                return GetValue(() => SellAmount);
            }
            set
            {
                // Same zero-to-null rule as BuyAmount.
                if (value == 0)
                    value = null;
                SetValue(() => SellAmount, value);
            }
        }




        /// <summary>
        /// 网格起点参考价格( 提交时,需要计算)
        /// </summary>
        public double GridInitPrice
        {
            get
            {
                return GetValue(() => GridInitPrice);
            }
            set { SetValue(() => GridInitPrice, value); }
        }



        public double LastPrice
        {
            get
            {
                // Filled by GetLastPrice; it holds the previous close when the snapshot's last
                // price is 0.
                return GetValue(() => LastPrice);
            }
            set { SetValue(() => LastPrice, value); }
        }

        /// <summary>
        /// 初始价格
        /// </summary>
        public InitPrice InitPrice
        {
            get
            {
                return GetValue(() => this.InitPrice);
            }
            set
            {
                SetValue(() => this.InitPrice, value);
                // Changing the source recomputes the reference price at once. While MarketCode is
                // still null, as in the constructor or early in Clone, InitPriceValue throws
                // internally, catches the exception and returns 0, so PriceOffset becomes 0 here.
                PriceOffset = InitPriceValue(this.InitPrice);
            }
        }



        /// <summary>
        /// 定价 参考价值
        /// </summary>
        public double PriceOffset
        {
            get
            {
                // Reference price the grid is centred on. InitPriceValue replaces it for every
                // source it handles; any other source, such as NoDefault, falls to its default
                // case, which keeps and returns the typed value.
                return GetValue(() => PriceOffset);
            }
            set
            {
                SetValue(() => PriceOffset, value);
            }
        }


        /// <summary>
        /// 网格值
        /// </summary>
        public double GridValue
        {
            get
            {
                // Read according to GridValueType: with Price it counts ticks of ChangedUnit per
                // grid step, otherwise it is a percentage of PriceOffset. The constructor default
                // is 5.
                return GetValue(() => GridValue);
            }
            set { SetValue(() => GridValue, value); }
        }

        /// <summary>
        /// 上限计算值
        /// 参考初始化价格的值
        /// </summary>
        public double UpperCalcValue
        {
            get
            {
                // Rounded upper bound. GetGridValueList writes it before running its checks, so it
                // changes even when the list is then rejected.
                return GetValue(() => UpperCalcValue);
            }
            set { SetValue(() => UpperCalcValue, value); }
        }

        public double InitCalcValue
        {
            get
            {
                // Holds the price from the latest InitPriceValue call, written as a side effect of
                // each source it handles.
                return GetValue(() => InitCalcValue);
            }
            set { SetValue(() => InitCalcValue, value); }
        }

        /// <summary>
        /// 下限计算值
        /// 参考初始化价格的值
        /// </summary>
        public double LowerCalcValue
        {
            get
            {
                // Rounded lower bound, written at the same point as UpperCalcValue and under the
                // same rule.
                return GetValue(() => LowerCalcValue);
            }
            set { SetValue(() => LowerCalcValue, value); }
        }



        /// <summary>
        /// 偏移网格值
        /// </summary>
        public double OffsetGridValue
        {
            get
            {
                // Price distance between neighbouring grid levels. GetGridValueList sets it before
                // its checks, while OneGridValue gets the same number only once the list is
                // accepted.
                return GetValue(() => OffsetGridValue);
            }
            set { SetValue(() => OffsetGridValue, value); }
        }


        /// <summary>
        /// 网格值类型
        /// </summary>
        public OffsetType GridValueType
        {
            get
            {
                return GetValue(() => GridValueType);
            }
            set { SetValue(() => GridValueType, value); }
        }

        /// <summary>
        /// 上界网格数
        /// </summary>
        public int UpperGridNumber
        {
            get
            {
                // Recomputed by GetGridValueList from the bounds and the step. CalcOrderlist reads
                // it afterwards, so grid prices must be computed before order sizes.
                return GetValue(() => UpperGridNumber);
            }
            set { SetValue(() => UpperGridNumber, value); }
        }

        /// <summary>
        /// 下界网格数
        /// </summary>
        public int LowerGridNumber
        {
            get
            {
                // Lower counterpart of UpperGridNumber, written and read at the same points.
                return GetValue(() => LowerGridNumber);
            }
            set { SetValue(() => LowerGridNumber, value); }
        }


        /// <summary>
        /// 穿透
        /// </summary>
        public ThroughProcess ThroughProcess
        {
            get
            {
                return GetValue(() => this.ThroughProcess);
            }
            set { SetValue(() => this.ThroughProcess, value); }
        }


        /// <summary>
        /// 止盈价
        /// </summary>
        public double? StopProfitValue
        {
            get
            {
                return GetValue(() => StopProfitValue);
            }
            set
            {
                SetValue(() => StopProfitValue, value);
            }
        }


        /// <summary>
        /// 止盈方式
        /// </summary>
        public OffsetType StopProfitType
        {
            get
            {
                return GetValue(() => StopProfitType);
            }
            set { SetValue(() => StopProfitType, value); }
        }

        /// <summary>
        /// 净头寸报价档位---买
        /// </summary>
        public Handicap BuyHandicap
        {
            get
            {
                return GetValue(() => BuyHandicap);
            }
            set { SetValue(() => BuyHandicap, value); }
        }

        /// <summary>
        /// 净头寸报价偏移量
        /// </summary>
        public int BuyHandicapOffset
        {
            get
            {
                return GetValue(() => BuyHandicapOffset);
            }
            set { SetValue(() => BuyHandicapOffset, value); }
        }

        /// <summary>
        /// 净头寸报价档位---卖
        /// </summary>
        public Handicap SellHandicap
        {
            get
            {
                return GetValue(() => SellHandicap);
            }
            set { SetValue(() => SellHandicap, value); }
        }

        /// <summary>
        /// 净持仓报价偏移量
        /// </summary>
        public int SellHandicapOffset
        {
            get
            {
                return GetValue(() => SellHandicapOffset);
            }
            set { SetValue(() => SellHandicapOffset, value); }
        }

        /// <summary>
        /// 净头寸 建仓限价
        /// </summary>
        public int? PositionLimitValue
        {
            get
            {
                return GetValue(() => PositionLimitValue);
            }
            set
            {
                if (value == 0)
                    value = null;
                SetValue(() => PositionLimitValue, value);
            }
        }

        /// <summary>
        /// 净持仓 建仓限价
        /// </summary>
        public int? SellPositionLimitValue
        {
            get
            {
                return GetValue(() => SellPositionLimitValue);
            }
            set
            {
                if (value == 0)
                    value = null;
                SetValue(() => SellPositionLimitValue, value);
            }
        }

        public OrderMode OrderMode
        {
            get
            {
                return GetValue(() => this.OrderMode);
            }
            set { SetValue(() => this.OrderMode, value); }
        }



        /// <summary>
        /// 累计成交超过XX手默认切换成排队方式
        /// </summary>
        public int OverTargetAmount
        {
            get
            {
                return GetValue(() => OverTargetAmount);
            }
            set { SetValue(() => OverTargetAmount, value); }
        }

        /// <summary>
        /// 止损方式（买价/卖价/最新价）
        /// </summary>
        public StopLossMode StopLossStyle
        {
            get
            {
                return GetValue(() => StopLossStyle);
            }
            set { SetValue(() => StopLossStyle, value); }
        }


        /// <summary>
        /// 止损价
        /// </summary>
        public double StopLossValue
        {
            get
            {
                return GetValue(() => StopLossValue);
            }
            set { SetValue(() => StopLossValue, value); }
        }

        /// <summary>
        /// 上界计算方式
        /// </summary>
        public LimitMode UpperLimit
        {
            get
            {
                return GetValue(() => UpperLimit);
            }
            set { SetValue(() => UpperLimit, value); }
        }

        /// <summary>
        /// 价格偏移
        /// </summary>
        public double UpperLimitOffset
        {
            get
            {
                return GetValue(() => UpperLimitOffset);
            }
            set { SetValue(() => UpperLimitOffset, value); }
        }

        /// <summary>
        /// 上限价格
        /// </summary>
        public double UpperGridValue
        {
            get
            {
                return GetValue(() => UpperGridValue);
            }
            set { SetValue(() => UpperGridValue, value); }
        }



        /// <summary>
        /// 下界计算方式
        /// </summary>
        public LimitMode LowerLimit
        {
            get
            {
                return GetValue(() => LowerLimit);
            }
            set { SetValue(() => LowerLimit, value); }
        }

        /// <summary>
        /// 价格偏移
        /// </summary>
        public double LowerLimitOffset
        {
            get
            {
                return GetValue(() => LowerLimitOffset);
            }
            set { SetValue(() => LowerLimitOffset, value); }
        }

        /// <summary>
        /// 下限价格
        /// </summary>
        public double LowerGridValue
        {
            get
            {
                return GetValue(() => LowerGridValue);
            }
            set { SetValue(() => LowerGridValue, value); }
        }

        /// <summary>
        /// 触动手数计算方式
        /// </summary>
        public TriggerMode TriggerHand
        {
            get
            {
                return GetValue(() => TriggerHand);
            }
            set { SetValue(() => TriggerHand, value); }
        }

        /// <summary>
        /// 触动手数偏移量
        /// </summary>
        public int TriggerHandOffset
        {
            get
            {
                return GetValue(() => TriggerHandOffset);
            }
            set { SetValue(() => TriggerHandOffset, value); }
        }

        /// <summary>
        /// 加手倍数
        /// </summary>
        public double Multiple
        {
            get
            {
                return GetValue(() => Multiple);
            }
            set { SetValue(() => Multiple, value); }
        }

        /// <summary>
        /// 自动撤单后操作
        /// </summary>
        public WithdrawMode WithdrawAction
        {
            get
            {
                return GetValue(() => WithdrawAction);
            }
            set { SetValue(() => WithdrawAction, value); }
        }

        /// <summary>
        /// 自动撤单后再操作的时间间隔
        /// </summary>
        public int WithdrawTime
        {
            get
            {
                return GetValue(() => WithdrawTime);
            }
            set { SetValue(() => WithdrawTime, value); }
        }

        /// <summary>
        /// 挂单手数
        /// </summary>
        public List<int> OrderHander
        {
            get
            {
                // Order sizes per grid level, filled by Init. It runs top to bottom like
                // GridValueList, with 0 at the PriceOffset level, and the two lists line up as
                // long as no lower level was dropped for a negative price.
                return GetValue(() => OrderHander);
            }
            set { SetValue(() => OrderHander, value); }
        }

        /// <summary>
        /// 网格值列表
        /// </summary>
        public List<double> GridValueList { get; set; }

        /// <summary>
        /// 合约系数
        /// </summary>
        public double ContractMultiplier
        {
            get
            {
                // Set to 1 for the Stock and Option types and to the snapshot's SharesPerHand for
                // futures and stock options.
                return GetValue(() => ContractMultiplier);
            }
            set { SetValue(() => ContractMultiplier, value); }
        }

        /// <summary>
        /// 改价单位
        /// </summary>
        public double ChangedUnit
        {
            get
            {
                // Price tick used for every rounding and grid step. InitContractInfo sets it, and
                // it keeps its previous value for any underlying type that method doesn't handle.
                return GetValue(() => ChangedUnit);
            }
            set { SetValue(() => ChangedUnit, value); }
        }

        /// <summary>
        /// 单格网格值
        /// </summary>
        public double OneGridValue
        {
            get
            {
                // Grid step saved only after GetGridValueList has passed all its checks.
                return GetValue(() => OneGridValue);
            }
            set { SetValue(() => OneGridValue, value); }
        }


        /// <summary>
        /// Code actually used for ordering. CheckAccount clears it first and fails unless one of
        /// its branches fills it.
        /// </summary>
        public string OrderCode { get; set; }



        /// <summary>
        /// Exchange of the matched contract, set by the two logon helpers. The A-share and ETF
        /// branches of CheckAccount don't touch it.
        /// </summary>
        public string OrderMarket { get; set; }

        /// <summary>
        /// 开仓平今优先
        /// </summary>
        public bool CloseTodayFirst
        {
            get
            {
                return GetValue(() => CloseTodayFirst);
            }
            set { SetValue(() => CloseTodayFirst, value); }
        }

        /// <summary>
        /// 筛选代码表达式
        /// </summary>
        public List<string> CodeFilter
        {
            get
            {
                // The constructor starts it with two entries, "A股" and "ETF".
                return GetValue(() => CodeFilter);
            }
            set { SetValue(() => CodeFilter, value); }
        }
        /// <summary>
        /// Excluded from Newtonsoft.Json serialization. Each read builds a new RelayCommand that
        /// calls ManualCalc.
        /// </summary>
        [JsonIgnore]
        public ICommand ManualCalcCommand
        {
            get
            {
                return new TORREBEX.WPF.Core.RelayCommand(() => { ManualCalc(); });
            }
        }

        /// <summary>
        /// Runs the grid calculation only for its side effects: grid counts, bounds, step values
        /// and any warning box. The returned list is discarded, and GridValueList is left as it
        /// was.
        /// </summary>
        public void ManualCalc()
        {
            try
            {
                GetGridValueList();
            }
            catch (Exception)
            {

            }

        }


        /// <summary>
        /// 是否按批次表格修改,如果按表格修改,不需要验证 标的代码,名称等信息
        /// </summary>
        public bool StockIsModify
        {
            get
            {
                // When true, Validate rejects a code that already has a monitor item. The
                // constructor default is true.
                return GetValue(() => StockIsModify);
            }
            set { SetValue(() => StockIsModify, value); }
        }

        /// <summary>
        /// 是否显示参数界面 true 显示, false 按批次录入界面
        /// </summary>
        public bool ShowPramFlag
        {
            get
            {
                return GetValue(() => ShowPramFlag);
            }
            set { SetValue(() => ShowPramFlag, value); }
        }
        #endregion

        #region -- 方法 --
        public GTTradePrepareSetting()
        {

            // Defaults only; no quote is read on purpose. InitPrice is assigned first, while
            // MarketCode is null, so its setter leaves PriceOffset at 0 until Init or
            // CheckPriceOffset recomputes it.
            InitPrice = InitPrice.TodayClosePrice;
            ThroughProcess = ThroughProcess.NoDefault;
            LowerLimit = LimitMode.None;
            UpperLimit = LimitMode.None;
            WithdrawAction = WithdrawMode.All;
            OrderMode = OrderMode.NoDefault;
            GridValueType = OffsetType.Price;
            StopProfitType = OffsetType.Price;
            BuyHandicap = Handicap.Buy1;
            SellHandicap = Handicap.Sell1;
            BuyHandicapOffset = 0;
            SellHandicapOffset = 0;
            // Five ticks per step under the Price grid type.
            GridValue = 5;
            TriggerHandOffset = 1;
            Multiple = 1.0;
            StockIsModify = true;
            // Both bound modes start at None, so these offsets of 1 act as absolute bound prices.
            // For a PriceOffset of 10.00, an upper bound of 1 fails the upper-bound check in
            // GetGridValueList until the user changes it.
            UpperLimitOffset = 1;
            LowerLimitOffset = 1;
            ShowPramFlag = true;

            isStart = true;
            SellDirection = GridTradeOrderDirection.Default;
            BuyDirection = GridTradeOrderDirection.Default;
            // The SetValue-backed list starts with the two filter names shown.
            CodeFilter = new List<string>() { "A股","ETF" };
        }

        /// <summary>
        /// 初始化各种数值
        /// </summary>
        public bool Init()
        {
            // The order of steps matters. InitContractInfo supplies the tick used to round
            // PriceOffset, GetGridValueList needs that PriceOffset and overwrites the grid counts,
            // and OrderNumberList reads those counts. GetLastPrice isn't guarded, so a missing
            // MarketCode or snapshot throws out of Init.
            GetLastPrice();
            InitContractInfo();



            /// 计算初始价格
            PriceOffset = InitPriceValue(InitPrice);
            // The reference price is snapped with the same ChangedUnit as every grid level, so
            // level prices are built from a rounded centre.
            PriceOffset = Utility.RoundPrice(PriceOffset, ChangedUnit);
            GridValueList = GetGridValueList();
            // A null list means a check failed or an exception was caught. OrderHander keeps its
            // earlier contents in that case.
            if (GridValueList == null)
            {
                return false;
            }
            // Order sizes follow the grid counts GetGridValueList has just written.
            OrderHander = OrderNumberList(TriggerHand, TriggerHandOffset);
            return true;
        }


        /// <summary>
        /// 获取初始价格
        /// </summary>
        public double InitPriceValue(InitPrice price)
        {
            // result stays 0 until a snapshot value is read. Any exception before that, such as a
            // null MarketCode or a failed snapshot call, therefore makes the method return 0.
            double result = 0d;
            try
            {
                string[] field = MarketCode.Split('.');
                switch (price)
                {
                    case InitPrice.TodayOpenPrice:

                        // An open price of 0 falls back to the previous close, and the snapshot is
                        // fetched a second time to read it.
                        result = (double)QuaberixContext.QuoteAdapter.GetSnapshot(MonitorCode, field[0]).OpenPrice;
                        if (result == 0)
                        {
                            result = (double)QuaberixContext.QuoteAdapter.GetSnapshot(MonitorCode, field[0]).PreClose;
                        }
                        InitCalcValue = result;
                        return result;
                    case InitPrice.TodayClosePrice:

                        // The TodayClosePrice source uses the snapshot's previous close.
                        result = (double)QuaberixContext.QuoteAdapter.GetSnapshot(MonitorCode, field[0]).PreClose;
                        InitCalcValue = result;
                        return result;
                    case InitPrice.TodaySettlementPrice:
                        // Only the Futures type reads the previous settlement price; every other
                        // type uses the previous close.
                        if (UnderlyingCodeType == UnderlyingTypeEnum.Futures)
                        {
                            result = (double)QuaberixContext.QuoteAdapter.GetSnapshot(MonitorCode, field[0]).PreSettlementPrice;
                        }
                        else
                        {
                            result = (double)QuaberixContext.QuoteAdapter.GetSnapshot(MonitorCode, field[0]).PreClose;
                        }

                        InitCalcValue = result;
                        return result;
                    case InitPrice.TodayDay5PriceAverage:
                        // Average of the last 5 daily closes from GetAveragePrice. The three cases
                        // below work the same way with 10 daily bars, 5 minute bars and 10 minute
                        // bars.
                        InitCalcValue = GetAveragePrice(KLinePeriod.Day, 5, field[0]);
                        return InitCalcValue;
                    case InitPrice.TodayDay10PriceAverage:
                        InitCalcValue = GetAveragePrice(KLinePeriod.Day, 10, field[0]);
                        return InitCalcValue;
                    case InitPrice.RealTime5MinutePriceAverage:
                        InitCalcValue = GetAveragePrice(KLinePeriod.Minute, 5, field[0]);
                        return InitCalcValue;
                    case InitPrice.RealTime10MinutePriceAverage:
                        InitCalcValue = GetAveragePrice(KLinePeriod.Minute, 10, field[0]);
                        return InitCalcValue;
                    case InitPrice.LastPrice:
                        // The raw last price is used even when it is 0; unlike GetLastPrice, this
                        // case has no fallback.
                        var price1 = (double)QuaberixContext.QuoteAdapter.GetSnapshot(MonitorCode, field[0]).LastPrice;
                        InitCalcValue = price1;
                        return InitCalcValue;
                    default:
                        // Any other source, such as NoDefault, keeps the typed PriceOffset and
                        // records it as InitCalcValue.
                        InitCalcValue = PriceOffset;
                        return PriceOffset;
                }
            }
            catch
            {
                return result;
            }
        }

        private double GetAveragePrice(KLinePeriod period, int count, string market)
        {
            // Requests count bars of the given period through GetKLineByOffset and averages their
            // closes to 2 decimals. For example, closes 10.00, 10.20 and 10.40 sum to 30.60 and
            // give 10.20. A zero sum, which includes an empty list, returns 0 before the division,
            // so no NaN comes out.
            var sum = 0d;
            IList<KLineInfo> list = QuaberixContext.QuoteAdapter.GetKLineByOffset(MonitorCode, market, period, 0, -1, count);
            foreach (KLineInfo info in list)
            {
                sum += (double)info.ClosePrice;
            }
            if (sum == 0d)
            {
                return 0.0;
            }
            return Math.Round(sum / list.Count, 2);
        }

        /// <summary>
        /// Excluded from serialization. The code picker sets it, SelectionChangedCommand reads it,
        /// and InitContractInfo fills it from the adapter when it is null for futures and stock
        /// options.
        /// </summary>
        [JsonIgnore]
        public QuoteSnapshot SelectedSnapshot
        {
            get
            {
                return GetValue(() => SelectedSnapshot);
            }
            set
            {
                SetValue(() => SelectedSnapshot, value);
            }
        }




        /// <summary>
        /// 计算涨跌停价参数
        /// </summary>
        /// <param name="limit">涨跌停方式</param>
        /// <param name="value">涨跌停价</param>
        public double LimitValue(LimitMode limit, double value = 0)
        {
            // Turns a bound mode and its offset into a price. The estimator modes return the
            // square root of a TVREstimatorValue's LastValue times value, and
            // NetWorthFloatingProfit returns a range. The stock-pool modes return an absolute high
            // or low, and None or any other mode returns value unchanged. GetGridValueList applies
            // the distance modes around PriceOffset and uses the others as prices directly.
            string[] field = MarketCode.Split('.');

            List<KLineInfo> list;
            TVREstimatorValue<double> valueEstimator;
            switch (limit)
            {

                // Six daily closes are fed to an estimator built with 5, and the result is the
                // root of its LastValue scaled by the offset.
                case LimitMode.TodayFiveMinutePriceStanderError:
                    list = QuaberixContext.QuoteAdapter.GetKLineByOffset(MonitorCode, field[0],
                        KLinePeriod.Day, 0, -1, 6).ToList();
                    valueEstimator = new TVREstimatorValue<double>(5);
                    list.ForEach(e => valueEstimator.Add((double)e.ClosePrice));
                    return Math.Sqrt(Convert.ToDouble(valueEstimator.LastValue)) * value;
                // Eleven daily closes feed an estimator of size 11, with the same
                // root-times-offset result.
                case LimitMode.TodayTwelveMinutePriceStanderError:
                    list = QuaberixContext.QuoteAdapter.GetKLineByOffset(MonitorCode, field[0],
                        KLinePeriod.Day, 0, -1, 11).ToList();
                    valueEstimator = new TVREstimatorValue<double>(11);
                    list.ForEach(e => valueEstimator.Add((double)e.ClosePrice));
                    return Math.Sqrt(Convert.ToDouble(valueEstimator.LastValue)) * value;
                // Twenty-one daily closes feed an estimator of size 21, with the same result
                // formula.
                case LimitMode.TodayTwentyTwoMinutePriceStanderError:
                    list = QuaberixContext.QuoteAdapter.GetKLineByOffset(MonitorCode, field[0],
                        KLinePeriod.Day, 0, -1, 21).ToList();
                    valueEstimator = new TVREstimatorValue<double>(21);
                    list.ForEach(e => valueEstimator.Add((double)e.ClosePrice));
                    return Math.Sqrt(Convert.ToDouble(valueEstimator.LastValue)) * value;
                // Minute bars from here on: six closes feed an estimator of size 6.
                case LimitMode.HistoricalDayPriceStanderError:
                    list = QuaberixContext.QuoteAdapter.GetKLineByOffset(MonitorCode, field[0],
                        KLinePeriod.Minute, 0, -1, 6).ToList();
                    valueEstimator = new TVREstimatorValue<double>(6);
                    list.ForEach(e => valueEstimator.Add((double)e.ClosePrice));
                    return Math.Sqrt(Convert.ToDouble(valueEstimator.LastValue)) * value;
                // Eleven minute closes feed an estimator of size 11.
                case LimitMode.HistoricalWeekPriceStanderError:
                    list = QuaberixContext.QuoteAdapter.GetKLineByOffset(MonitorCode, field[0],
                        KLinePeriod.Minute, 0, -1, 11).ToList();
                    valueEstimator = new TVREstimatorValue<double>(11);
                    list.ForEach(e => valueEstimator.Add((double)e.ClosePrice));
                    return Math.Sqrt(Convert.ToDouble(valueEstimator.LastValue)) * value;
                // Twenty-one minute closes feed an estimator of size 21.
                case LimitMode.HistoricalMonthPriceStanderError:
                    list = QuaberixContext.QuoteAdapter.GetKLineByOffset(MonitorCode, field[0],
                        KLinePeriod.Minute, 0, -1, 21).ToList();
                    valueEstimator = new TVREstimatorValue<double>(21);
                    list.ForEach(e => valueEstimator.Add((double)e.ClosePrice));
                    return Math.Sqrt(Convert.ToDouble(valueEstimator.LastValue)) * value;
                case LimitMode.NetWorthFloatingProfit:
                    list = QuaberixContext.QuoteAdapter.GetKLineByOffset(MonitorCode, field[0],
                       KLinePeriod.Day, 0, -1, 2).ToList();

                    // The range spans the first bar's close and the second bar's high and low.
                    // With close 10.00, high 10.50 and low 9.80 it is 10.50 - 9.80 = 0.70; a close
                    // of 10.60 stretches it to 10.60 - 9.80 = 0.80. Fewer than two bars makes the
                    // indexing throw, which GetGridValueList turns into a null list.
                    double currentClose = Math.Max((double)list[1].HighPrice, (double)list[0].ClosePrice);
                    double eveningPrice = Math.Min((double)list[1].LowPrice, (double)list[0].ClosePrice);
                    return currentClose - eveningPrice;
                case LimitMode.StockPoolHigh:
                    list = QuaberixContext.QuoteAdapter.GetKLineByOffset(MonitorCode, field[0],
                      KLinePeriod.Day, 0, -1, 2).ToList();
                    // Absolute price: the high of the last bar returned, not an offset.
                    return (double)list.Last().HighPrice;
                case LimitMode.StockPoolLow:
                    list = QuaberixContext.QuoteAdapter.GetKLineByOffset(MonitorCode, field[0],
                     KLinePeriod.Day, 0, -1, 2).ToList();
                    // Absolute price: the low of the last bar returned.
                    return (double)list.Last().LowPrice;
                default:
                    // None and any unlisted mode pass the offset through, so the offset itself
                    // becomes the bound price.
                    return value;
            }
        }

        public List<int> OrderNumberList(TriggerMode trigger, int triggerhand)
        {
            // EqulaFlat, HalfFlat and DoubleFlat fix the growth factor at 1, 0.5 and 2; any other
            // trigger mode uses the Multiple property.
            switch (trigger)
            {
                case TriggerMode.EqulaFlat:
                    return CalcOrderlist(triggerhand, 1);
                case TriggerMode.HalfFlat:
                    return CalcOrderlist(triggerhand, 0.5);
                case TriggerMode.DoubleFlat:
                    return CalcOrderlist(triggerhand, 2);
                default:
                    return CalcOrderlist(triggerhand, Multiple);
            }
        }


        /// <summary>
        /// 止损方式
        /// </summary>
        public double StopLoss(QuoteSnapshot shot, EntrustBS entrustBS = default(EntrustBS))
        {
            // The price depends on StopLossStyle and the order side. Wherever the first bid or
            // offer level reads 0, the snapshot's down or up price is used instead.
            double price = 0.0;
            string[] field = MarketCode.Split('.');
            switch (StopLossStyle)
            {
                case StopLossMode.LastPrice:
                    return (double)shot.LastPrice;
                case StopLossMode.HandicapMidPrice:
                    var a = shot;
                    // Mid price of the first bid and offer levels. For example, a bid of 10.00 and
                    // an offer of 10.02 give 10.01; an empty offer side is replaced by the up
                    // price before averaging.
                    var pre1 = (double)a.BidInfos[0].Price;
                    var pre2 = (double)a.OfferInfos[0].Price;
                    if (pre1 == 0.0)
                    {
                        pre1 = (double)a.DownPrice;
                    }
                    if (pre2 == 0.0)
                    {
                        pre2 = (double)a.UpPrice;
                    }
                    price = Math.Round((pre1 + pre2) / 2.0, 2, MidpointRounding.AwayFromZero);
                    return price;
                case StopLossMode.UpperLowerLimtiPrice:
                    var b = shot;
                    // In this mode a buy takes the first bid level, and any value other than
                    // EntrustBS.Buy takes the first offer level.
                    if (entrustBS == EntrustBS.Buy)
                    {
                        price = (double)b.BidInfos[0].Price;
                        if (price == 0.0)
                        {
                            price = (double)b.DownPrice;
                        }
                    }
                    else
                    {
                        price = (double)b.OfferInfos[0].Price;
                        if (price == 0.0)
                        {
                            price = (double)b.UpPrice;
                        }
                    }
                    return price;
                default:
                    var c = shot;
                    // In the default mode the sides are reversed: a buy takes the first offer
                    // level, with the up price as fallback, and anything else takes the first bid
                    // level, with the down price as fallback.
                    if (entrustBS == EntrustBS.Buy)
                    {
                        price = (double)c.OfferInfos[0].Price;
                        if (price == 0.0)
                        {
                            price = (double)c.UpPrice;
                        }
                    }
                    else
                    {
                        price = (double)c.BidInfos[0].Price;
                        if (price == 0.0)
                        {
                            price = (double)c.DownPrice;
                        }
                    }
                    return price;
            }
        }





        /// <summary>
        /// 获取最新价
        /// </summary>
        public void GetLastPrice()
        {
            string[] field = MarketCode.Split('.');
            QuoteSnapshot snapshot = QuaberixContext.QuoteAdapter.GetSnapshot(MonitorCode, field[0]);
            LastPrice = (double)snapshot.LastPrice;
            // A last price of 0 is replaced by the previous close.
            if (LastPrice == 0.0)
            {
                LastPrice = (double)snapshot.PreClose;
            }
        }

        /// <summary>
        /// 计算挂单手数
        /// </summary>
        /// <param name="triggerhand">触动手数</param>
        /// <param name="multiple">倍数</param>
        public List<int> CalcOrderlist(int triggerhand, double multiple)
        {
            // Builds one size per level, from the farthest upper level down to the farthest lower
            // level. Example with UpperGridNumber 2, LowerGridNumber 2, triggerhand 1 and multiple
            // 2: the upper loop yields [2, 1, 0] and the lower loop appends 1 and 2, giving [2, 1,
            // 0, 1, 2]. The list length is UpperGridNumber + LowerGridNumber + 1.
            int orderSize = 0;
            List<int> list = new List<int>();
            for (int i = 0; i < (UpperGridNumber + 1); i++)
            {
                if (i == 0)
                {
                    // Index 0 is the PriceOffset level itself, which gets no order.
                    orderSize = 0;
                }
                else if (i == 1)
                {
                    orderSize = triggerhand;
                }
                else
                {
                    // Math.Round uses banker's rounding here. With multiple 0.5, a previous size
                    // of 1 gives 0.5, which rounds to 0, while a size of 3 gives 1.5, which rounds
                    // to 2.
                    orderSize = (int)Math.Round(orderSize * multiple);
                }
                // Inserting at the front puts the levels farthest above the reference first,
                // matching the order of GridValueList.
                list.Insert(0, orderSize);
            }
            // The lower loop starts at 1 so that the centre level isn't repeated, and it restarts
            // the growth from triggerhand.
            for (int j = 1; j < (LowerGridNumber + 1); j++)
            {
                if (j == 1)
                {
                    orderSize = triggerhand;
                }
                else
                {
                    orderSize = (int)Math.Round(orderSize * multiple);
                }
                list.Add(orderSize);
            }
            return list;
        }

        /// <summary>
        /// 计算网格值列表
        /// </summary>
        public List<double> GetGridValueList()
        {
            // Returns the grid prices from the top bound down to the bottom bound, or null after
            // showing a message when a check fails. Any exception also yields null, but with no
            // message.
            List<double> list = new List<double>();
            try
            {


                string[] field = MarketCode.Split('.');
                double limitUpper = UpperLimitOffset;
                double limitLower = LowerLimitOffset;


                // The offsets go through LimitValue first, so a None mode leaves them as typed
                // prices and the other modes turn them into distances or market prices.
                limitUpper = LimitValue(UpperLimit, UpperLimitOffset);
                limitLower = LimitValue(LowerLimit, LowerLimitOffset);


                double upPrice = 0;
                double downPrice = 0;

                // These modes already give absolute prices, so they become the bound as is.
                if (UpperLimit == LimitMode.None ||
                    UpperLimit == LimitMode.StockPoolHigh ||
                    UpperLimit == LimitMode.StockPoolLow)
                {
                    upPrice = limitUpper;
                }
                else
                {
                    // The distance modes are added to the reference price. For example,
                    // PriceOffset 10.00 and a distance of 0.30 give 10.30.
                    upPrice = PriceOffset + limitUpper;
                }
              




                if (LowerLimit == LimitMode.None ||
                   LowerLimit == LimitMode.StockPoolHigh ||
                   LowerLimit == LimitMode.StockPoolLow
                   )
                {
                    downPrice = limitLower;
                }
                else
                {
                    // Distance modes are subtracted from the reference price, and a result below 0
                    // is clamped to 0.
                    downPrice = PriceOffset - limitLower;
                    if (downPrice < 0)
                    {
                        downPrice = 0;
                    }
                }
               



                upPrice = Utility.RoundPrice(upPrice, ChangedUnit);
                downPrice = Utility.RoundPrice(downPrice, ChangedUnit);

                UpperCalcValue = upPrice;
                LowerCalcValue = downPrice;
                // Number of decimals in the tick; only the percent branch uses it.
                int length = DecimalPlace(ChangedUnit);

                double gridDis = 0.0;   //推单的价格
                double gridmax = 0.0;//网格差
                if (GridValueType == OffsetType.Price)
                {
                    // Price mode: the step is GridValue ticks. With a tick of 0.01, GridValue 5,
                    // PriceOffset 10.00, upper bound 10.20 and lower bound 9.90, the step is 0.05.
                    // The upper count is round(0.20 / 0.05) = 4 and the lower count is round(0.10
                    // / 0.05) = 2.
                    double gridStep = GridValue * ChangedUnit;
                    UpperGridNumber = (int)Math.Round((upPrice - PriceOffset) / gridStep, MidpointRounding.AwayFromZero);
                    LowerGridNumber = (int)Math.Round((PriceOffset - downPrice) / gridStep, MidpointRounding.AwayFromZero);
                    gridmax = gridStep;
                    OffsetGridValue = gridStep;
                }
                else
                {
                    double amt = Math.Round(GridValue / 100.0 * PriceOffset, length, MidpointRounding.AwayFromZero);
                    // Percent mode: GridValue 5 with PriceOffset 10.00 gives 0.50 after
                    // RoundPrice. The step is then rebuilt from a tick count, 50 here, rounded to
                    // DecimalPlace(ChangedUnit) digits.
                    amt = Utility.RoundPrice(GridValue / 100.0 * PriceOffset, ChangedUnit);
                    double tickCount = Math.Round(amt / ChangedUnit, length, MidpointRounding.AwayFromZero);
                    amt = tickCount * ChangedUnit;
                    UpperGridNumber = (int)Math.Round((upPrice - PriceOffset) / amt, MidpointRounding.AwayFromZero);
                    LowerGridNumber = (int)Math.Round((PriceOffset - downPrice) / amt, MidpointRounding.AwayFromZero);
                    gridmax = amt;
                    OffsetGridValue = amt;
                }




                // A Container that isn't a GridTrade makes this cast throw, which the catch below
                // turns into null.
                GridTrade gridTrade = (GridTrade)Container;

                // The grid counts have already been written at this point, so they keep the new
                // values even when this check or a later one fails.
                if ((UpperGridNumber + LowerGridNumber) == 0)
                {
                    gridTrade.MessageBox.Show("上界网格数和下界网格数都为0，禁止推送.", "重要提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return null;
                }
                // The upper bound must sit at least one full step above the reference price. For
                // example, 10.20 against 10.00 + 0.05 passes, while 10.03 fails.
                if (!(upPrice >= (PriceOffset + gridmax)))
                {
                    gridTrade.MessageBox.Show("上界计算值小于参考价值 + 网格值.", "重要提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return null;
                }
                // The lower bound must sit at least one step below the reference price.
                if (!(downPrice <= (PriceOffset - gridmax)))
                {
                    gridTrade.MessageBox.Show("下界计算值大于参考价值 - 网格值,后果不受控制.是否继续?", "重要提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return null;
                }
                ///插入上界限
                for (int i = 0; i < (UpperGridNumber + 1); i++)
                {
                    // Upper levels run from PriceOffset itself (i = 0) outward. Each is inserted
                    // at the front, so the list starts at the highest level: [10.20, 10.15, 10.10,
                    // 10.05, 10.00] in the Price example above.
                    gridDis = PriceOffset + (gridmax * i);
                    list.Insert(0, Utility.RoundPrice(gridDis, ChangedUnit));
                }
                ///插入下界限
                for (int i = 1; i < (LowerGridNumber + 1); i++)
                {
                    gridDis = PriceOffset - (gridmax * i);
                    // Negative lower levels are skipped, so the list can be shorter than
                    // UpperGridNumber + LowerGridNumber + 1.
                    if (gridDis < 0)
                    {
                        //推送价不能小于0
                        continue;
                    }
                    list.Add(Utility.RoundPrice(gridDis, ChangedUnit));
                }
                // The limit of 30 counts every level, including the reference level; the Price
                // example above has 7.
                if (list.Count > 30)
                {
                    gridTrade.MessageBox.Show("网格批次数超过30批,批次数为:" + list.Count.ToString(), "重要提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return null;
                }
                // 保存所有三个元素
                UpperGridValue = upPrice;
                // Bounds and step are saved only here, after every check has passed.
                LowerGridValue = downPrice;
                OneGridValue = gridmax;
            }
            catch
            {
                // Exceptions, including failed quote calls inside LimitValue, end in null without
                // any message box.
                return null;
            }
            return list;
        }

        private bool CheckPriceOffset()
        {
            // Init runs the full calculation first, with its own message boxes, so a false result
            // here has already been reported.
            if (Init() == false) return false;
            /// 判断定价网格位置是否正确
            string[] Str = MarketCode.Split('.');
            // Limit-up and limit-down prices are read from two separate snapshot calls and bound
            // the reference price.
            double dUp = (double)QuaberixContext.QuoteAdapter.GetSnapshot(MonitorCode, Str[0]).UpPrice;
            double dDown = (double)QuaberixContext.QuoteAdapter.GetSnapshot(MonitorCode, Str[0]).DownPrice;

            // For NoDefault the typed price is checked as is; any other source is recomputed and
            // rounded again after Init before the same range check.
            if (InitPrice == InitPrice.NoDefault)
            {
                if (PriceOffset > dUp || PriceOffset < dDown)
                {
                    (Container as QCControl).MessageBox.Show("价格超过了涨停或者跌停. 请修改价格偏移值", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            else
            {
                PriceOffset = PriceOffset = Utility.RoundPrice(InitPriceValue(InitPrice), ChangedUnit);

                if (PriceOffset > dUp || PriceOffset < dDown)
                {
                    (Container as QCControl).MessageBox.Show("价格超过了涨停或者跌停. 请修改价格偏移值", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            return true;
        }

        [JsonIgnore]
        public ICommand SelectionChangedCommand
        {
            get
            {
                // Each read returns a new command. It copies code, market and name from the chosen
                // snapshot and then derives the underlying type.
                return new TORREBEX.WPF.Core.RelayCommand(() =>
                {
                    // Nothing happens until a snapshot is chosen; any exception after that is
                    // swallowed and leaves the fields partly updated.
                    if (SelectedSnapshot == null) return;
                    try
                    {
                        /// 赋值 代码 和 市场 和 代码名称
                        MonitorCode = SelectedSnapshot.ProdCode;
                        MarketCode = SelectedSnapshot.MarketCode;
                        StockName = SelectedSnapshot.Name;

                       
                        /// 依据上一输入框的代码,筛选是否在 以下 集合中
                        if (QuoteHelper.AStockFilter.Contains(MarketCode))
                        {
                            // Filters are tried in order: the A-share list gives Stock, the ETF
                            // list gives Option, and a futures prefix gives Futures. A market in
                            // none of them returns early, leaving the type and directions
                            // untouched.
                            UnderlyingCodeType = UnderlyingTypeEnum.Stock;
                        }
                        else if (QuoteHelper.ETFFilter.Contains(MarketCode))
                        {
                            UnderlyingCodeType = UnderlyingTypeEnum.Option;
                        }
                        else if (QuoteHelper.FuturesFilter.Any(x => MarketCode.StartsWith(x)))
                        {
                            UnderlyingCodeType = UnderlyingTypeEnum.Futures;
                        }
                        else
                        {
                            return;
                        }

                        // Of the three types set above, Stock and Option get Build/Close
                        // directions, and Futures keep the directions they had.
                        if (UnderlyingCodeType != UnderlyingTypeEnum.Futures && UnderlyingCodeType != UnderlyingTypeEnum.StockOption)
                        {
                            BuyDirection = GridTradeOrderDirection.Build;
                            SellDirection = GridTradeOrderDirection.Close;
                        }

                    }
                    catch (Exception)
                    {

                    }

                });
            }
        }

        /// <summary>
        /// 根据证券类型获取改价单位和合约系数
        /// </summary>
        private void InitContractInfo()
        {
            // Stock uses a tick of 0.01 and Option a tick of 0.001, both with a multiplier of 1.
            if (UnderlyingCodeType == UnderlyingTypeEnum.Stock)
            {
                ChangedUnit = 0.01;
                ContractMultiplier = 1;
            }
            else if (UnderlyingCodeType == UnderlyingTypeEnum.Option)
            {
                ChangedUnit = 0.001;
                ContractMultiplier = 1;
            }
            else if (UnderlyingCodeType == UnderlyingTypeEnum.Futures)
            {
                if (SelectedSnapshot == null)
                {
                    // This lookup passes the full MarketCode, not its first dot-separated part as
                    // the other quote calls do.
                    SelectedSnapshot = QuaberixContext.QuoteAdapter.GetSnapshot(MonitorCode, MarketCode);
                }
                QuoteSnapshot snapshot = SelectedSnapshot;
                ContractMultiplier = snapshot.SharesPerHand;
                IList<CodeProperty> properties = QuaberixContext.QuoteAdapter.GetCodeProperty(new List<QuoteCode>() { new QuoteCode(snapshot.ProdCode, snapshot.MarketCode) });
                // The tick is MinMove times the parsed PriceScaleUnit; for example, MinMove 5 and
                // "0.1" give 0.5. An empty property list makes First() throw here, whereas the
                // stock-option branch falls back to 0.0001.
                ChangedUnit = properties.First().MinMove * double.Parse(properties.First().PriceScaleUnit);
            }
            else if (UnderlyingCodeType == UnderlyingTypeEnum.StockOption)
            {
                if (SelectedSnapshot == null)
                {
                    SelectedSnapshot = QuaberixContext.QuoteAdapter.GetSnapshot(MonitorCode, MarketCode);
                }
                ContractMultiplier = SelectedSnapshot.SharesPerHand;
                // The snapshot itself is passed as the QuoteCode for the property lookup.
                IList<CodeProperty> properties = QuaberixContext.QuoteAdapter.GetCodeProperty(new List<QuoteCode>() { SelectedSnapshot });
                if (properties == null || properties.Count == 0)
                {
                    ChangedUnit = 0.0001;
                }
                else
                {
                    ChangedUnit = properties.First().MinMove * double.Parse(properties.First().PriceScaleUnit);
                }
            }
        }

        private int DecimalPlace(double c)
        {
            // Counts the characters after the '.' in the default string form: 0.01 gives "0.01",
            // so 4 - 1 - 1 = 2, and 1 gives "1", with no point, so 1 - 0 - 1 = 0.
            string text = c.ToString();
            int length = text.Length;
            int pointIndex = text.IndexOf(".");
            if (pointIndex == -1)
            {
                pointIndex = 0;
            }
            return length - pointIndex - 1;
        }



        /// <summary>
        /// Excluded from serialization. The account checks store here a call that asks the
        /// container to log in the missing account type, and they set DialogResult to false
        /// alongside it.
        /// </summary>
        [JsonIgnore]
        public Action Action { get; set; }


        private bool CheckAccount(out string error)
        {

            // Decides which account the code trades through and sets OrderCode; it returns false
            // with an empty error when the user has chosen to log in. The order of the branches
            // matters: A-share, then stock option, ETF, futures and futures option.
            error = "";
            OrderCode = string.Empty;
            // Codes shorter than 4 characters skip every lookup and end in the empty-OrderCode
            // failure below.
            if (string.IsNullOrWhiteSpace(MonitorCode) == false && MonitorCode.Length >= 4)
            {
                // Each of the five filters is queried up front, even though only the first match
                // is used.
                QuoteSnapshot codeinfo = QuoteHelper.GetQuoteCode(MonitorCode, QuoteHelper.AStockFilter);
                QuoteSnapshot codeinfo2 = QuoteHelper.GetQuoteCode(MonitorCode, QuoteHelper.ETFFilter);
                QuoteSnapshot codeinfo3 = QuoteHelper.GetQuoteCode(MonitorCode, QuoteHelper.StockOptionFilterParam);
                QuoteSnapshot codeinfo4 = QuoteHelper.GetQuoteCode(MonitorCode, QuoteHelper.FuturesFilter);
                QuoteSnapshot codeinfo5 = QuoteHelper.GetQuoteCode(MonitorCode, QuoteHelper.FutureOptionFilterParam);

                if (codeinfo != null)
                {
                    OrderCode = MonitorCode;
                    // A-share codes take MonitorCode as the order code and require the StockOption
                    // account type.
                    if ((Container as QCControl).GetAccount(OptionGroupAccountType.StockOption) == null)
                    {
                        if ((Container as QCControl).MessageBox.Show("该证券需要登录期权账户,是否登录?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                        {
                            // A Yes answer closes the dialog with DialogResult false and leaves
                            // the login request in Action; error stays empty, so Validate shows no
                            // further message.
                            Action = () => { (Container as QCControl).AccountNeeded(OptionGroupAccountType.StockOption); }; this.DialogResult = false;
                            return false;
                        }
                        else
                        {
                            error = "该证券需要登录期权账户.";
                            return false;
                        }
                    }
                }
                else if (codeinfo3 != null)
                {
                    // Stock-option codes go through V_AccountLogon, which sets OrderCode only when
                    // the code is found in the option contract list.
                    var res = V_AccountLogon();
                    if (res.HasError)
                    {
                        error = res.ErrorInfo;
                        return false;
                    }
                }
                else if (codeinfo2 != null)
                {
                    OrderCode = MonitorCode;
                    if ((Container as QCControl).GetAccount(OptionGroupAccountType.StockOption) == null)
                    {
                        if ((Container as QCControl).MessageBox.Show("该证券需要登录期权账户,是否登录?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                        {
                            Action = () => { (Container as QCControl).AccountNeeded(OptionGroupAccountType.StockOption); }; this.DialogResult = false;
                            return false;
                        }
                        else
                        {
                            error = "该证券需要登录期权账户.";
                            return false;
                        }
                    }
                }
                else if (codeinfo4 != null)
                {
                    // Futures and futures-option codes both go through S_AccountLogon.
                    var res = S_AccountLogon();
                    if (res.HasError)
                    {
                        error = res.ErrorInfo;
                        return false;
                    }
                }
                else if (codeinfo5 != null)
                {
                    var res = S_AccountLogon();
                    if (res.HasError)
                    {
                        error = res.ErrorInfo;
                        return false;
                    }
                }
                else
                {
                    // For an unknown code the placeholder name is written here, but OrderCode
                    // stays empty, so the check below fails and clears the name again.
                    StockName = "未获取到A股";
                }
            }
            else
            {
                StockName = string.Empty;
            }

            // Every path that found no order code ends here: the code, market and name are
            // cleared, and the method reports that no account covers the code.
            if (string.IsNullOrEmpty(OrderCode))
            {

                StockName = string.Empty;
                SetValue(() => MonitorCode, String.Empty);
                MarketCode = String.Empty;
                error = "您所选的代码无账户请登录.";
                return false;
            }
            return true;
        }



        private Response S_AccountLogon()
        {
            // A missing Futures account either triggers the login request, returning an error with
            // no text, or returns an error message when the user declines.
            if ((Container as QCControl).GetAccount(OptionGroupAccountType.Futures) == null)
            {
                if ((Container as QCControl).MessageBox.Show("该证券交易品种需要通过股东账户下单,是否登录?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                {
                    Action = () => { (Container as QCControl).AccountNeeded(OptionGroupAccountType.Futures); }; DialogResult = false;
                    return new Response() { HasError = true };
                }
                else
                {
                    return new Response() { HasError = true, ErrorInfo = "该证券交易品种需要通过股东账户下单." };
                }
            }

            // Without a loaded futures contract list no code can be matched.
            if ((Container as GridTrade).General.FutureCodes == null)
            {
                return new Response() { HasError = true, ErrorInfo = "必登期货账户,查期货代码失败.请重新打开界面." };
            }

            // The contract match ignores case because both sides are upper-cased.
            string comparecode = MonitorCode.ToUpper();
            if (Container != null)
            {
                var obj = (Container as GridTrade).General.FutureCodes?.FirstOrDefault(e => e.ContractCode.ToUpper() == comparecode);
                if (obj != null)
                {
                    // The contract's product class decides between the Futures and StockOption
                    // types; the exchange becomes OrderMarket.
                    UnderlyingCodeType = obj.ProductClass == ProductClassType.Futures ?
                        UnderlyingTypeEnum.Futures :
                        UnderlyingTypeEnum.StockOption;
                    OrderCode = obj.ContractCode;
                    OrderMarket = obj.ExchangeType;
                }
            }
            // Success is reported even when no contract matched. OrderCode then stays empty, and
            // CheckAccount fails with its generic message.
            return new Response() { HasError = false };
        }

        private Response V_AccountLogon()
        {
            // Same flow as S_AccountLogon, but it needs the Stock account type and matches against
            // the stock-option code list.
            if ((Container as QCControl).GetAccount(OptionGroupAccountType.Stock) == null)
            {
                if ((Container as QCControl).MessageBox.Show("该证券交易品种需要通过普通账户下单,是否登录?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                {
                    Action = () => { (Container as QCControl).AccountNeeded(OptionGroupAccountType.Stock); }; DialogResult = false;
                    return new Response() { HasError = true };
                }
                else
                {
                    return new Response() { HasError = true, ErrorInfo = "该证券交易品种需要通过普通账户下单." };
                }
            }
            if ((Container as GridTrade).General.StockOptionCodes == null)
            {
                return new Response() { HasError = true, ErrorInfo = "必登期权账户,查期权代码失败.请重新打开界面." };
            }

            string comparecode = MonitorCode.ToUpper();
            if (Container != null)
            {
                var obj = (Container as GridTrade).General.StockOptionCodes?.FirstOrDefault(e => e.OptionCode.ToUpper() == comparecode);
                if (obj != null)
                {
                    // A match always sets the StockOption type, whatever the code's filter was.
                    UnderlyingCodeType = UnderlyingTypeEnum.StockOption;
                    OrderCode = obj.OptionCode;
                    OrderMarket = obj.ExchangeType;
                }
            }
            return new Response() { HasError = false };
        }
        public override bool Validate()
        {
            // The account check runs first and always runs. The code, price and grid checks then
            // apply only to new entries (IsModify false), and the final account-type check applies
            // to every entry.
            GridTrade gridTrade = (GridTrade)Container;

            string serror = "";
            if (!CheckAccount(out serror))
            {
                // An empty error means a login request is pending, so no message is shown.
                if (!string.IsNullOrEmpty(serror))
                {
                    (Container as QCControl).MessageBox.Show(serror, "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                return false;
            }


            if (string.IsNullOrEmpty(MonitorCode))
            {
                (Container as QCControl).MessageBox.Show("证券代码不能为空", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }


            // Tick size and multiplier are refreshed for the type CheckAccount may just have
            // changed.
            InitContractInfo();

            if (base.IsModify == false)
            {
                if (isStart)
                {
                    if (string.IsNullOrEmpty(MonitorCode))
                    {
                        gridTrade.MessageBox.Show("监视代码不能为空.", "重要提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                    else if (string.IsNullOrEmpty(StockName) || MonitorCode == "未获取到A股")
                    {
                        gridTrade.MessageBox.Show("监视代码名称不能为空...请确认标的代码是否输入正确.", "重要提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                    else
                    {
                        // Stock and Option types must have a market in their own filter list;
                        // other types aren't checked here.
                        if (UnderlyingCodeType == UnderlyingTypeEnum.Stock)
                        {
                            if (QuoteHelper.AStockFilter.Contains(MarketCode) == false)
                            {
                                gridTrade.MessageBox.Show("监视代码和证券类型不一致,请检查标的证券是否正确.", "重要提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                return false;
                            }
                        }
                        else if (UnderlyingCodeType == UnderlyingTypeEnum.Option)
                        {
                            if (QuoteHelper.ETFFilter.Contains(MarketCode) == false)
                            {
                                gridTrade.MessageBox.Show("监视代码和证券类型不一致,请检查标的证券是否正确.", "重要提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                return false;
                            }
                        }
                    }


                    // This reruns Init, so the grid and order lists are rebuilt as part of
                    // validation.
                    if (CheckPriceOffset() == false)
                    {

                        return false;
                    }


                    if (UpperLimit == LimitMode.None)
                    {
                        // In None mode the offset is the absolute upper bound, so it can't lie
                        // below the reference price. For example, an offset of 9.50 against a
                        // PriceOffset of 10.00 is rejected.
                        if (this.PriceOffset > UpperLimitOffset)
                        {
                            gridTrade.MessageBox.Show(string.Format("价格: {0} 不能大于涨停价： {1}.\n请修改 `界限计算参数偏移值` 属性.", PriceOffset, UpperLimitOffset), "重要提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return false;
                        }
                    }
                    if (LowerLimit == LimitMode.None)
                    {
                        // Likewise the absolute lower bound can't lie above the reference price.
                        if (this.PriceOffset < LowerLimitOffset)
                        {
                            gridTrade.MessageBox.Show(string.Format("价格: {0} 不能小于跌停价： {1}.\n请修改 `界限计算参数偏移值` 属性.", PriceOffset, LowerLimitOffset), "重要提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return false;
                        }

                    }

                    // Stock grid values in Price mode must be whole multiples of the tick, and
                    // both sides are scaled by 10^decimals first. With a tick of 0.01 the factor
                    // is 100: GridValue 5 gives 500 % 1 = 0 and passes, while 0.005 leaves a
                    // nonzero remainder and is rejected.
                    if (GridValueType == OffsetType.Price)
                    {
                        int decimals = DecimalPlace(ChangedUnit);

                        if (UnderlyingCodeType == UnderlyingTypeEnum.Stock)
                        {
                            int multiple = 1;
                            for (int i = 0; i < decimals; i++)
                            {
                                multiple *= 10;
                            }
                            double remainder = (GridValue * multiple) % (ChangedUnit * multiple);
                            if (remainder != 0)
                            {
                                gridTrade.MessageBox.Show("网格方式的网格值不为0.01的整数倍." + ChangedUnit.ToString(), "重要提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                return false;
                            }
                        }
                    }
                }
                if (StockIsModify)
                {

                    // A code already present among the monitor items is refused while
                    // StockIsModify is true.
                    if (gridTrade.MonitorManagerRegion.MonitorItems.Where(c => c.UnderlyingCode == MonitorCode).FirstOrDefault() != null)
                    {
                        gridTrade.MessageBox.Show(MonitorCode + ",该MonitorCode批次已存在.", "重要提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                }
            }


            // Every type except Futures needs the StockOption account type; Futures needs the
            // Futures account.
            if (UnderlyingCodeType != UnderlyingTypeEnum.Futures)
            {
                if ((Container as QCControl).GetAccount(OptionGroupAccountType.StockOption) == null)
                {
                    (Container as QCControl).MessageBox.Show("未登录期权账户,请登录.", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }
            else if (UnderlyingCodeType == UnderlyingTypeEnum.Futures)
            {
                if ((Container as QCControl).GetAccount(OptionGroupAccountType.Futures) == null)
                {
                    (Container as QCControl).MessageBox.Show("未登录期货账户,请登录.", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }

            // DialogResult is left null here; only OnOK turns a successful validation into true.
            DialogResult = null;

            return true;
        }


        protected override void OnOK()
        {
            try
            {
                // DialogResult becomes true only when validation passes; any exception is logged
                // and shown in an error box, and the dialog stays open.
                if (Validate())
                {
                    DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                QCControl cc = ((QCControl)Container);
                SELLAFENUserContext.Logger.LogError(ex.ToString());
                MessageBoxResult mboxRes = MessageBox.Show(ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        /// <summary>
        ///  设定容器
        /// </summary>
        /// <param name="container"></param>
        public override void SetContainer(IContainer container)
        {
            // Pure pass-through to the base container handling.
            base.SetContainer(container);
        }

        /// <summary>
        /// 复制
        /// </summary>
        public object Clone()
        {

            // Copies the user settings into a fresh instance. Calculated values such as grid
            // counts, bounds, GridValueList, OrderHander, ChangedUnit and the order code aren't
            // copied, so Init has to run again on the copy.
            var model = new GTTradePrepareSetting();
            model.BuyAmount = this.BuyAmount;
            model.BuyHandicap = this.BuyHandicap;
            model.BuyHandicapOffset = this.BuyHandicapOffset;
            model.GridValue = this.GridValue;
            model.GridValueType = this.GridValueType;
            // InitPrice is copied while the copy has no MarketCode, so its setter sets PriceOffset
            // to 0; the explicit PriceOffset copy further down restores the source value, and it
            // must stay after this line.
            model.InitPrice = this.InitPrice;
            model.StockIsModify = StockIsModify;
            model.LowerLimit = this.LowerLimit;
            model.LowerLimitOffset = this.LowerLimitOffset;
            model.MarketCode = this.MarketCode;
            // An empty source code is ignored by the MonitorCode setter, so the copy then keeps
            // its default value.
            model.MonitorCode = this.MonitorCode;
            model.OrderMode = this.OrderMode;
            model.OverTargetAmount = this.OverTargetAmount;
            model.PositionLimitValue = this.PositionLimitValue;
            model.PriceOffset = this.PriceOffset;
            model.SellAmount = this.SellAmount;
            model.SellHandicap = this.SellHandicap;
            model.SellHandicapOffset = this.SellHandicapOffset;
            model.StockName = this.StockName;
            model.StopLossStyle = this.StopLossStyle;
            model.StopProfitType = this.StopProfitType;
            model.StopProfitValue = this.StopProfitValue;
            model.ThroughProcess = this.ThroughProcess;
            model.TriggerHand = this.TriggerHand;
            model.TriggerHandOffset = this.TriggerHandOffset;
            model.UpperLimit = this.UpperLimit;
            model.UpperLimitOffset = this.UpperLimitOffset;
            model.WithdrawAction = this.WithdrawAction;
            model.WithdrawTime = this.WithdrawTime;
            model.UnderlyingCodeType = this.UnderlyingCodeType;
            model.Multiple = this.Multiple;
            model.SellPositionLimitValue = this.SellPositionLimitValue;
            model.BuyDirection = this.BuyDirection;
            model.SellDirection = this.SellDirection;
            model.SelectedSnapshot = SelectedSnapshot;
            model.StockIsModify = StockIsModify;

            // The copy shares the same container, so its message boxes and account checks go
            // through the same host.
            model.Container = base.Container;
            return model;
        }


        #endregion
    }
}
