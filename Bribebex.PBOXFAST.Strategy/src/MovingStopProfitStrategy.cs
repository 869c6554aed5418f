/*
 * Decides whether a sell strategy fires for a quote snapshot, and holds the parameters it is
 * edited with. Verify first requires trading time, then an optional cost-price gate that can
 * answer on its own. Otherwise it runs a drawdown check from OpenTime and an optional
 * traded-amount check as two tasks and blocks until both finish, firing only when both pass. Each
 * ratio property has a percent twin kept in step through SetValue callbacks. The visibility flags
 * choose which twin the editor shows, based on DrawdownType and the default-percent setting.
 */
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PBOXFAST.Strategy
{
    /// <summary>
    /// Verify returns true only when every enabled condition holds; Initialize limits the strategy
    /// to the sell, collateral sell and finance sell action types.
    /// </summary>
    public class MovingStopProfitStrategy : Strategy
    {
        /// <summary>
        /// 起始时间与现在时间都包含在计算范围之内。
        /// </summary>
        [Tooltip("用于计算最大回撤的起始时间。"), DisplayFormat(DataFormatString = "yyyy-MM-dd HH:mm"), DisplayName("起始时间")]
        public DateTime OpenTime { get; set; }

        /// <summary>
        /// 回撤阈值类型
        /// </summary>
        [DisplayName("回撤阈值类型")]
        public DrawdownType DrawdownType
        {
            get { return GetValue(() => DrawdownType); }
            set
            {
                // The callback recomputes the three drawdown visibility flags, so exactly one
                // drawdown editor is shown for the chosen type.
                SetValue(() => DrawdownType, value, () =>
                {
                    switch (value)
                    {
                        // The Number type shows only the amount editor, MaxDrawdown.
                        case DrawdownType.Number:
                            IsMaxDrawdownVisible = true;
                            IsMaxDrawdownPctVisible = false;
                            IsMaxDrawdownPctPercentVisible = false;
                            break;
                        // Percent and any unlisted value hide the amount editor and show one of
                        // the two percent editors.
                        case DrawdownType.Percent:
                        default:
                            IsMaxDrawdownVisible = false;
                            // The default-percent setting picks the ratio editor (P2) when true, and
                            // the percent editor (N2) otherwise.
                            if (SettingService.Read<bool>(Constant.IS_ENABLE_DEFAULT_PERCENT))
                            {
                                IsMaxDrawdownPctVisible = true;
                                IsMaxDrawdownPctPercentVisible = false;
                            }
                            else
                            {
                                IsMaxDrawdownPctVisible = false;
                                IsMaxDrawdownPctPercentVisible = true;
                            }
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// 是否显示最大回撤，当最大回撤的类型为数值时，此值为true，否则为false。
        /// </summary>
        [VisibilityParameter("IsMaxDrawdownVisible")]
        public bool IsMaxDrawdownVisible { get; set; }

        /// <summary>
        /// 从起始时间开始，最大回撤超过此阈值，触发策略执行；
        /// 回撤阈值使用数值方式，单位：元。
        /// </summary>
        [MinValue(0), Tooltip("从起始时间开始，最大回撤超过此阈值，触发策略执行；\r\n回撤阈值使用数值方式，单位：元。"), DisplayName("数值"), Visibility("IsMaxDrawdownVisible")]
        public double MaxDrawdown { get; set; }

        /// <summary>
        /// 是否显示最大回撤百分比，当最大回撤的类型为百分比且无需以小数显示时，此值为true，否则为false。
        /// </summary>
        [VisibilityParameter("IsMaxDrawdownPctVisible")]
        public bool IsMaxDrawdownPctVisible { get; set; }

        /// <summary>
        /// 从起始时间开始，最大回撤超过此阈值，触发策略执行；
        /// 回撤阈值使用百分比方式。
        /// </summary>
        [MinValue(0), DisplayName("百分比"), Tooltip("从起始时间开始，最大回撤超过此阈值，触发策略执行；\r\n回撤阈值使用百分比方式。"), DisplayFormat(DataFormatString = "P2"), Visibility("IsMaxDrawdownPctVisible")]
        public double MaxDrawdownPct
        {
            get
            {
                return GetValue(() => MaxDrawdownPct);
            }
            set
            {
                // Keeps the percent twin in step, so 0.05 here becomes 5 in MaxDrawdownPctPercent.
                SetValue(() => MaxDrawdownPct, value, () =>
                {
                    MaxDrawdownPctPercent = value * 100;
                });
            }
        }

        /// <summary>
        /// 是否显示最大回撤百分比(%)，当最大回撤的类型为百分比且需要以小数显示时，此值为true，否则为false。
        /// </summary>
        [VisibilityParameter("IsMaxDrawdownPctPercentVisible")]
        public bool IsMaxDrawdownPctPercentVisible { get; set; }

        /// <summary>
        /// 从起始时间开始，最大回撤超过此阈值，触发策略执行；
        /// 回撤阈值使用百分比方式。
        /// </summary>
        [MinValue(0), DisplayName("百分比(%)"), Tooltip("从起始时间开始，最大回撤超过此阈值，触发策略执行；\r\n回撤阈值使用百分比方式。"), DisplayFormat(DataFormatString = "N2"), Visibility("IsMaxDrawdownPctPercentVisible")]
        public double MaxDrawdownPctPercent
        {
            get
            {
                return GetValue(() => MaxDrawdownPctPercent);
            }
            set
            {
                // Reverse of the MaxDrawdownPct callback: entering 5 stores 0.05 as the ratio that
                // Verify compares against.
                SetValue(() => MaxDrawdownPctPercent, value, () =>
                {
                    MaxDrawdownPct = value / 100;
                });
            }
        }

        /// <summary>
        /// 是否启用成本价指标，此值为true时，CostPrice、MaxLossRatio、MinProfitRatio字段有效。
        /// </summary>
        [DisplayName("启用成本价指标")]
        public bool EnableCostPrice { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        [MinValue(0), DisplayName("成本价"), Category("EnableCostPrice")]
        public double CostPrice { get; set; }

        /// <summary>
        /// 是否允许设置最大亏损比例，此值为true时，MaxLossRatio字段有效且IsMaxLossRatioPercentVisible为false，否则MaxLossRatio字段无效且IsMaxLossRatioPercentVisible为true。
        /// </summary>
        [VisibilityParameter("IsMaxLossRatioVisible")]
        public bool IsMaxLossRatioVisible { get; set; }

        /// <summary>
        /// 最大亏损比例
        /// </summary>
        [MinValue(0), DisplayFormat(DataFormatString = "P2"), Visibility("IsMaxLossRatioVisible"), DisplayName("最大亏损比例"), Category("EnableCostPrice")]
        public double MaxLossRatio
        {
            get
            {
                return GetValue(() => MaxLossRatio);
            }
            set
            {
                // Mirrors the ratio into its percent twin, so 0.08 becomes 8.
                SetValue(() => MaxLossRatio, value, () =>
                {
                    MaxLossRatioPercent = value * 100;
                });
            }
        }

        /// <summary>
        /// 当前版本是否允许设置最大亏损比例百分比。
        /// </summary>
        [VisibilityParameter("IsMaxLossRatioPercentVisible")]
        public bool IsMaxLossRatioPercentVisible { get; set; }

        /// <summary>
        /// 最大亏损比例(%)
        /// </summary>
        [MinValue(0), DisplayFormat(DataFormatString = "N2"), Visibility("IsMaxLossRatioPercentVisible"), DisplayName("最大亏损比例(%)"), Category("EnableCostPrice")]
        public double MaxLossRatioPercent
        {
            get
            {
                return GetValue(() => MaxLossRatioPercent);
            }
            set
            {
                // Divides by 100, so 8 entered in the percent editor stores 0.08 as MaxLossRatio.
                SetValue(() => MaxLossRatioPercent, value, () =>
                {
                    MaxLossRatio = value / 100;
                });
            }
        }

        /// <summary>
        /// 是否允许设置最小盈利比例，此值为true时，MinProfitRatio字段有效且IsMinProfitRatioPercentVisible为false，否则MinProfitRatio字段无效且IsMinProfitRatioPercentVisible为true。
        /// </summary>
        [VisibilityParameter("IsMinProfitRatioVisible")]
        public bool IsMinProfitRatioVisible { get; set; }

        /// <summary>
        /// 最小盈利比例
        /// </summary>
        [MinValue(0), DisplayFormat(DataFormatString = "P2"), Visibility("IsMinProfitRatioVisible"), DisplayName("最小盈利比例"), Category("EnableCostPrice")]
        public double MinProfitRatio
        {
            get
            {
                return GetValue(() => MinProfitRatio);
            }
            set
            {
                // Mirrors the ratio into its percent twin, so 0.1 becomes 10.
                SetValue(() => MinProfitRatio, value, () =>
                {
                    MinProfitRatioPercent = value * 100;
                });
            }
        }

        /// <summary>
        /// 当前版本是否允许设置最小盈利比例百分比。
        /// </summary>
        [VisibilityParameter("IsMinProfitRatioPercentVisible")]
        public bool IsMinProfitRatioPercentVisible { get; set; }

        /// <summary>
        /// 最小盈利比例(%)
        /// </summary>
        [MinValue(0), DisplayFormat(DataFormatString = "N2"), Visibility("IsMinProfitRatioPercentVisible"), DisplayName("最小盈利比例(%)"), Category("EnableCostPrice")]
        public double MinProfitRatioPercent
        {
            get
            {
                return GetValue(() => MinProfitRatioPercent);
            }
            set
            {
                // Divides by 100, so 10 entered here stores 0.1 as MinProfitRatio, the value
                // Verify reads.
                SetValue(() => MinProfitRatioPercent, value, () =>
                {
                    MinProfitRatio = value / 100;
                });
            }
        }

        /// <summary>
        /// 是否启用成交量指标
        /// </summary>
        [DisplayName("启用成交量指标")]
        public bool EnableAmount { get; set; }

        /// <summary>
        /// K线周期
        /// </summary>
        [DisplayName("K线周期"), Category("EnableAmount")]
        public KLinePeriod Period { get; set; }

        /// <summary>
        /// 成交量持续周期
        /// </summary>
        [DisplayFormat(DataFormatString = "N0"), MinValue(0), DisplayName("持续周期"), Category("EnableAmount")]
        public int AmountCount { get; set; }

        /// <summary>
        /// 成交量阈值
        /// </summary>
        [MinValue(0), DisplayFormat(DataFormatString = "N0"), DisplayName("成交量阈值"), Category("EnableAmount")]
        public int Amount { get; set; }

        /// <summary>
        /// Sets the defaults: the cost-price check on, the amount check off, and a drawdown of 20
        /// as an amount measured from now.
        /// </summary>
        protected override void Initialize()
        {
            AllowActionType = ActionType.Sell | ActionType.CollateralSell | ActionType.FinanceSell;

            // The drawdown window starts at the moment the strategy is created unless the user
            // edits it.
            OpenTime = DateTime.Now;
            Period = KLinePeriod.Day;

            EnableCostPrice = true;
            EnableAmount = false;

            // Setting Number runs the setter callback; the three flags set just below match what
            // that case sets.
            DrawdownType = DrawdownType.Number;
            MaxDrawdown = 20;

            IsMaxDrawdownVisible = true;
            IsMaxDrawdownPctVisible = false;
            IsMaxDrawdownPctPercentVisible = false;

            // The cost-ratio editors follow the same default-percent choice as the drawdown percent
            // editors.
            if (SettingService.Read<bool>(Constant.IS_ENABLE_DEFAULT_PERCENT))
            {
                IsMaxLossRatioVisible = true;
                IsMaxLossRatioPercentVisible = false;

                IsMinProfitRatioVisible = true;
                IsMinProfitRatioPercentVisible = false;
            }
            else
            {
                IsMaxLossRatioVisible = false;
                IsMaxLossRatioPercentVisible = true;

                IsMinProfitRatioVisible = false;
                IsMinProfitRatioPercentVisible = true;
            }
        }

        /// <summary>
        /// Returns false outside trading time. When the cost-price check is enabled it may return
        /// directly; otherwise the result is the AND of the drawdown and amount checks.
        /// </summary>
        public override bool Verify(QuoteSnapshot snapshot, NodeType nodeType)
        {
            if (!TradeHelper.IsTradeTime(this.StockType, this.ExchangeType, nodeType))
            {
                return false;
            }

            if (EnableCostPrice)
            {
                // A non-positive cost price fails the check at once, which also keeps the
                // divisions below from using zero.
                if (CostPrice <= 0)
                {
                    return false;
                }
                else
                {
                    // At or below cost, the loss ratio alone decides the result and the drawdown
                    // and amount checks are skipped.
                    double price = (double)snapshot.LastPrice;
                    if (price.DoubleLessThanEquals(CostPrice))
                    {
                        // Cost 10 and price 9 give a loss of (10 - 9) / 10 = 0.1, so this returns
                        // true when MaxLossRatio is 0.1 or less.
                        return ((CostPrice - price) / CostPrice).DoubleGreaterThanEquals(MaxLossRatio);
                    }
                    else if (((price - CostPrice) / CostPrice).DoubleLessThan(MinProfitRatio))
                    {
                        // Above cost, a profit below MinProfitRatio blocks firing: cost 10 and
                        // price 10.5 give 0.05, which fails against 0.1. A profit at or above the
                        // minimum falls through to the checks below.
                        return false;
                    }
                }
            }

            // Both checks are built as unstarted tasks so the continuation can be attached before
            // either one runs.
            Task<bool> maxDrawdownTask = new Task<bool>(() =>
            {
                Drawdown drawdown = new Drawdown() { Snapshot = snapshot };

                long beginTime;
                // Drawdown takes its start as a twelve digit yyyyMMddHHmm number. If parsing
                // fails, TryParse leaves beginTime at 0.
                long.TryParse(OpenTime.ToString("yyyyMMddHHmm"), out beginTime);

                drawdown.BeginTime = beginTime;

                // ProvideValue returns an object, so it is formatted and parsed back into a
                // double; a value that fails to parse throws inside the task.
                double maxDrawdown = double.Parse(drawdown.ProvideValue().ToString());

                // In Number mode the raw drawdown is compared with the amount threshold, for
                // example 2.5 against MaxDrawdown 2 fires.
                if (DrawdownType == DrawdownType.Number)
                {
                    return maxDrawdown.DoubleGreaterThanEquals(MaxDrawdown);
                }
                else if (DrawdownType == DrawdownType.Percent)
                {
                    // The ratio divides the drawdown by drawdown plus last price: a drawdown of 2
                    // with last price 8 gives 2 / 10 = 0.2. A non-positive sum yields 0.
                    decimal fromLastPrice = (decimal)maxDrawdown + snapshot.LastPrice;
                    maxDrawdown = fromLastPrice > 0M ? maxDrawdown / (double)fromLastPrice : 0;

                    return maxDrawdown.DoubleGreaterThanEquals(MaxDrawdownPct);
                }

                // A DrawdownType that is neither Number nor Percent never fires.
                return false;
            });

            // When the amount check is disabled this task returns true, so it does not block the
            // result.
            Task<bool> amountTask = new Task<bool>(() =>
            {
                if (this.EnableAmount)
                {
                    // Requests the latest AmountCount bars of the chosen period, searching
                    // backward from offset 0.
                    var list = QuaberixContext.QuoteAdapter.GetKLineByOffset(snapshot.ProdCode, snapshot.MarketCode, Period, 0, -1, AmountCount, SearchDirection.Backward, RightRecoveryMode.Backward, null);
                    // Every returned bar must meet the threshold; an empty list passes because All
                    // is true for no elements.
                    return list.All(k => k.Amount >= Amount);
                }

                return true;
            });

            bool result = false;
            // Signalled by the continuation once both tasks have ended.
            AutoResetEvent are = new AutoResetEvent(false);

            // tasks[0] is the drawdown check and tasks[1] the amount check, in the order of this
            // array; the finally block signals even if reading a result throws.
            Task.Factory.ContinueWhenAll(new[] { maxDrawdownTask, amountTask }, tasks =>
            {
                try
                {
                    result = tasks[0].Result && tasks[1].Result;
                }
                finally
                {
                    are.Set();
                }
            });

            // Both tasks start only after the continuation is registered, so the continuation is
            // already in place when either one finishes.
            maxDrawdownTask.Start();
            amountTask.Start();

            // Blocks the calling thread until both checks finish. An exception in a task is raised
            // by Result inside the continuation, which still signals and leaves result false.
            are.WaitOne();
            are.Dispose();
            return result;
        }

        /// <summary>
        /// Builds a one-line summary with entries separated by full-width semicolons; sections for
        /// disabled checks are left out.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendFormat("开始时间：{0}；", OpenTime, Environment.NewLine);
            
            // The drawdown is shown as the raw amount for Number and as a P2 percentage of
            // MaxDrawdownPct for any other type.
            if (DrawdownType == DrawdownType.Number)
            {
                builder.AppendFormat("最大回撤：{0}；", MaxDrawdown, Environment.NewLine);
            }
            else
            {
                builder.AppendFormat("最大回撤：{0:P2}；", MaxDrawdownPct, Environment.NewLine);
            }

            if (EnableCostPrice)
            {
                // The ratios are printed as fixed-point fractions, so a loss ratio of 0.08 appears
                // as 0.08 rather than 8%.
                builder.AppendFormat("成本价：{0:F}；", CostPrice, Environment.NewLine);
                builder.AppendFormat("最大亏损比例：{0:F}；", MaxLossRatio, Environment.NewLine);
                builder.AppendFormat("最小盈利比例：{0:F}；", MinProfitRatio, Environment.NewLine);
            }

            if (EnableAmount)
            {
                builder.AppendFormat("K线周期：{0}；", Period, Environment.NewLine);
                builder.AppendFormat("持续周期：{0:N0}；", AmountCount, Environment.NewLine);
                builder.AppendFormat("成交量阈值：{0:N0}；", Amount, Environment.NewLine);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Copies the trading scope and all user settings into a new instance.
        /// </summary>
        public override object Clone()
        {
            // Assigning DrawdownType runs its setter callback, and assigning each ratio runs its
            // callback, so the copy's visibility flags and percent twins are recomputed from the
            // copied values.
            return new MovingStopProfitStrategy()
            {
                ExchangeType = this.ExchangeType,
                StockType = this.StockType,
                NodeType = this.NodeType,
                OpenTime = this.OpenTime,
                DrawdownType = this.DrawdownType,
                MaxDrawdown = this.MaxDrawdown,
                MaxDrawdownPct = this.MaxDrawdownPct,
                Period = this.Period,
                EnableCostPrice = this.EnableCostPrice,
                CostPrice = this.CostPrice,
                MaxLossRatio = this.MaxLossRatio,
                MinProfitRatio = this.MinProfitRatio,
                EnableAmount = this.EnableAmount,
                AmountCount = this.AmountCount,
                Amount = this.Amount
            };
        }
    }
}
