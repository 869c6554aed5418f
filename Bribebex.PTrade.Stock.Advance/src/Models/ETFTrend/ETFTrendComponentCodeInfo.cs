/*
 * Holds one basket-component row for ETF tracking. It carries the component's code, name and type,
 * market and trade-status text, quote prices, order, fill and pending quantities, progress, and
 * replacement and position flags. Most properties keep their values in the BindableBase store
 * through GetValue and SetValue, keyed by a lambda that names the property. The trailing members
 * (handicap prices, previous close, calculated order quantity, snapshot, entrust keys, amount
 * interval) are plain auto-properties outside that store. ComponentEntrustNos holds
 * ETFTrendEntrustKey values, which compare by entrust number and exchange type together.
 */
using System.Collections.Generic;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models.ETFTrend
{
    /// <summary>
    /// ETF追踪-篮子股详情
    /// </summary>
    public class ETFTrendComponentCodeInfo : BindableBase
    {
        /// <summary>
        /// 是否勾选
        /// </summary>
        public bool IsChecked
        {
            get
            {
                // The lambda refers back to IsChecked itself, so the base can only use it to
                // identify which stored value to read; evaluating it here would recurse into this
                // getter.
                return GetValue(() => IsChecked);
            }
            set
            {
                // The setter's lambda must name the same property as the getter's; if a copied
                // accessor names a different property, reads and writes go to different stored
                // values.
                SetValue(() => IsChecked, value);
            }
        }

        /// <summary>
        /// 篮子股证券类型描述
        /// </summary>
        public string ComponentStockType
        {
            get { return GetValue(() => ComponentStockType); }
            // These one-line accessors follow the same GetValue/SetValue pairing as the expanded
            // ones above; only the layout differs, not the behaviour.
            set { SetValue(() => ComponentStockType, value); }
        }

        /// <summary>
        /// 篮子股市场类型描述
        /// </summary>
        public string ComponentMarket
        {
            get { return GetValue(() => ComponentMarket); }
            set { SetValue(() => ComponentMarket, value); }
        }

        /// <summary>
        /// 委托量
        /// </summary>
        public int EntrustAmount
        {
            get
            {
                // EntrustAmount, DealAmount and WaitAmount are stored independently; setting one
                // does not recompute the others, so callers must keep any relation between order,
                // fill and pending quantities themselves.
                return GetValue(() => EntrustAmount);
            }
            set
            {
                SetValue(() => EntrustAmount, value);
            }
        }

        /// <summary>
        /// 成交量
        /// </summary>
        public int DealAmount
        {
            get
            {
                return GetValue(() => DealAmount);
            }
            set
            {
                SetValue(() => DealAmount, value);
            }
        }

        /// <summary>
        /// 在途量
        /// </summary>
        public int WaitAmount
        {
            get
            {
                return GetValue(() => WaitAmount);
            }
            set
            {
                SetValue(() => WaitAmount, value);
            }
        }

        /// <summary>
        /// 最新价
        /// </summary>
        public double ComponentLastPrice
        {
            get
            {
                // The prices here are double while ChangePct is decimal, so any arithmetic that
                // mixes them needs an explicit cast in C#.
                return GetValue(() => ComponentLastPrice);
            }
            set
            {
                SetValue(() => ComponentLastPrice, value);
            }
        }

        /// <summary>
        /// 买价
        /// </summary>
        public double ComponentBuyPrice
        {
            get
            {
                return GetValue(() => ComponentBuyPrice);
            }
            set
            {
                SetValue(() => ComponentBuyPrice, value);
            }
        }

        /// <summary>
        /// 卖价
        /// </summary>
        public double ComponentSellPrice
        {
            get
            {
                return GetValue(() => ComponentSellPrice);
            }
            set
            {
                SetValue(() => ComponentSellPrice, value);
            }
        }

        /// <summary>
        /// 涨跌
        /// </summary>
        public decimal ChangePct
        {
            get
            {
                return GetValue(() => ChangePct);
            }
            set
            {
                SetValue(() => ChangePct, value);
            }
        }

        /// <summary>
        /// 进度
        /// </summary>
        public double Schedule
        {
            get
            {
                // Schedule is not range-checked here, and IsComplete and IsScheduleVisibility are
                // separate stored flags that are not derived from it.
                return GetValue(() => Schedule);
            }
            set
            {
                SetValue(() => Schedule, value);
            }
        }

        /// <summary>
        /// 是否完成
        /// </summary>
        public bool IsComplete
        {
            get
            {
                return GetValue(() => IsComplete);
            }
            set
            {
                SetValue(() => IsComplete, value);
            }
        }

        /// <summary>
        /// 是否显示进度条
        /// </summary>
        public bool IsScheduleVisibility
        {
            get
            {
                return GetValue(() => IsScheduleVisibility);
            }
            set
            {
                SetValue(() => IsScheduleVisibility, value);
            }
        }

        /// <summary>
        /// 篮子股交易状态描述
        /// </summary>
        public string ComponentTradeStatus
        {
            get { return GetValue(() => ComponentTradeStatus); }
            set { SetValue(() => ComponentTradeStatus, value); }
        }

        /// <summary>
        /// 状态
        /// </summary>
        public string Status
        {
            get { return GetValue(() => Status); }
            set { SetValue(() => Status, value); }
        }

        /// <summary>
        /// 篮子股名称
        /// </summary>
        public string ComponentName
        {
            get { return GetValue(() => ComponentName); }
            set { SetValue(() => ComponentName, value); }
        }

        /// <summary>
        /// 替代标志
        /// </summary>
        public char ReplaceFlag
        {
            // ReplaceFlag (a char) and IsReplace are stored separately; nothing in this class
            // keeps the flag and the boolean in step.
            get { return GetValue(() => ReplaceFlag); }
            set { SetValue(() => ReplaceFlag, value); }
        }

        /// <summary>
        /// 是否替代
        /// </summary>
        public bool IsReplace
        {
            get { return GetValue(() => IsReplace); }
            set { SetValue(() => IsReplace, value); }
        }

        /// <summary>
        /// 是否显示替代
        /// </summary>
        public bool IsReplaceVisibility
        {
            // The visibility flags are stored apart from the values they accompany; setting
            // IsReplace does not change IsReplaceVisibility, and setting IsPosition does not
            // change IsPositionVisibility.
            get { return GetValue(() => IsReplaceVisibility); }
            set { SetValue(() => IsReplaceVisibility, value); }
        }

        /// <summary>
        /// 是否持仓
        /// </summary>
        public bool IsPosition
        {
            // IsPosition is not computed from HoldAmount or EnableAmount; each is set on its own.
            get { return GetValue(() => IsPosition); }
            set { SetValue(() => IsPosition, value); }
        }

        /// <summary>
        /// 是否显示持仓
        /// </summary>
        public bool IsPositionVisibility
        {
            get { return GetValue(() => IsPositionVisibility); }
            set { SetValue(() => IsPositionVisibility, value); }
        }

        /// <summary>
        /// 替代比例
        /// </summary>
        public double ReplaceRatio
        {
            // ReplaceRatio and ReplaceBalance are plain doubles, and the model enforces no range
            // on them.
            get { return GetValue(() => ReplaceRatio); }
            set { SetValue(() => ReplaceRatio, value); }
        }

        /// <summary>
        /// 替代数量情况
        /// </summary>
        public double ReplaceBalance
        {
            get { return GetValue(() => ReplaceBalance); }
            set { SetValue(() => ReplaceBalance, value); }
        }

        /// <summary>
        /// 可用量
        /// </summary>
        public int EnableAmount
        {
            // EnableAmount and HoldAmount are independent ints; the model does not require the
            // available quantity to stay within the held quantity.
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }

        /// <summary>
        /// 持仓量
        /// </summary>
        public int HoldAmount
        {
            get { return GetValue(() => HoldAmount); }
            set { SetValue(() => HoldAmount, value); }
        }

        /// <summary>
        /// 篮子股代码
        /// </summary>
        public string ComponentCode
        {
            // ComponentCode is held separately from ComponentName and from the market and type
            // description strings; none of them is derived from another.
            get { return GetValue(() => ComponentCode); }
            set { SetValue(() => ComponentCode, value); }
        }

        /// <summary>
        /// 篮子股最小报价单位
        /// </summary>
        public int ComponentUnit
        {
            // ComponentUnit is the last member kept in the base store; everything declared after
            // it is a plain auto-property, so assigning those does not go through SetValue.
            get { return GetValue(() => ComponentUnit); }
            set { SetValue(() => ComponentUnit, value); }
        }

        /// <summary>
        /// 买价档位
        /// </summary>
        public double BuyHandicapPrice { get; set; }

        /// <summary>
        /// 卖价档位
        /// </summary>
        public double SellHandicapPrice { get; set; }

        /// <summary>
        /// 昨收价
        /// </summary>
        public double PreClose { get; set; }

        /// <summary>
        /// 下单数量
        /// </summary>
        public int CalculateEntrustAmount { get; set; }

        /// <summary>
        /// 快照
        /// </summary>
        public QUABERIX.Common.Models.QuoteSnapshot Snapshot { get; set; }

        /// <summary>
        /// 每只篮子股已委托的委托编号
        /// 匹配该篮子股的成交推送委托编号
        /// </summary>
        public List<ETFTrendEntrustKey> ComponentEntrustNos { get; set; }

        /// <summary>
        /// 下单量间隔
        /// </summary>
        public int AmountInterval { get; set; }
    }
}
