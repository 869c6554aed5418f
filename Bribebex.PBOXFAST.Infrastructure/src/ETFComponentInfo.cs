/*
 * Holds one ETF component security's trading and display state as a bindable model, with most
 * properties stored through the base class's GetValue and SetValue instead of their own fields.
 * Nothing here computes or validates a value. Quantities, prices, flags and status text are
 * written by other code and read back unchanged, so related values must be kept consistent by
 * whoever sets them. The quote, planned-amount and request fields at the end are ordinary
 * auto-properties that bypass SetValue. The entrust-number list is null until a caller assigns
 * one.
 */
using System.Collections.Generic;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class ETFComponentInfo : BindableBase
    {
        public bool IsChecked
        {
            // The lambda only names the property being read. Each getter and setter pair must name
            // the same property, or the two would read and write different stored values.
            get { return GetValue<bool>(() => IsChecked); }
            set { SetValue<bool>(() => IsChecked, value); }
        }

        /// <summary>
        ///0-成分股，1-必须现金替代，2-允许现金替代，3-退补现金替代，7-非沪深市场成分股
        /// </summary>
        public string ComponentStockType
        {
            // Held as a string, so a type code must be compared as text, for example "0" rather
            // than the number 0.
            get { return GetValue<string>(() => ComponentStockType); }
            set { SetValue<string>(() => ComponentStockType, value); }
        }
        /// <summary>
        /// 交易市场
        /// </summary>
        public string ComponentMarket
        {
            get { return GetValue<string>(() => ComponentMarket); }
            set { SetValue<string>(() => ComponentMarket, value); }
        }
        /// <summary>
        /// 委托量
        /// </summary>
        public int EntrustAmount
        {
            get { return GetValue<int>(() => EntrustAmount); }
            set { SetValue<int>(() => EntrustAmount, value); }
        }

        /// <summary>
        /// 成交量
        /// </summary>
        public int DealAmount
        {
            // Stored on its own. Setting it does not change EntrustAmount or WaitAmount.
            get { return GetValue<int>(() => DealAmount); }
            set { SetValue<int>(() => DealAmount, value); }
        }

        /// <summary>
        /// 等待委托量
        /// </summary>
        public int WaitAmount
        {
            // Not derived from EntrustAmount and DealAmount. Nothing here recomputes it when those
            // change, so callers update it themselves.
            get { return GetValue<int>(() => WaitAmount); }
            set { SetValue<int>(() => WaitAmount, value); }
        }

        /// <summary>
        /// 市值
        /// </summary>
        public double MarketValue
        {
            get { return GetValue<double>(() => MarketValue); }
            set { SetValue<double>(() => MarketValue, value); }
        }

        /// <summary>
        /// 成分股价格（昨收价）
        /// </summary>
        public double ComponentPrice
        {
            // Stored separately from PreClose below. Setting one leaves the other unchanged, so
            // the two can differ unless a caller sets both.
            get { return GetValue<double>(() => ComponentPrice); }
            set { SetValue<double>(() => ComponentPrice, value); }
        }
        
        /// <summary>
        ///成分股数量
        /// </summary>
        public long ComponentAmount
        {
            // A long, while EntrustAmount and the other quantities are int. Copying this into them
            // needs an explicit cast, and values above int.MaxValue wrap in an unchecked context.
            get { return GetValue<long>(() => ComponentAmount); }
            set { SetValue<long>(() => ComponentAmount, value); }
        }
        /// <summary>
        /// 涨跌幅
        /// </summary>
        public decimal ChangePct
        {
            // A decimal, while prices here are double, so arithmetic between them needs an
            // explicit conversion.
            get { return GetValue<decimal>(() => ChangePct); }
            set { SetValue<decimal>(() => ChangePct, value); }
        }
        /// <summary>
        /// 进度
        /// </summary>
        public double Schedule
        {
            get { return GetValue<double>(() => Schedule); }
            // No range is enforced. Any double, including negative or NaN, is stored as given.
            set { SetValue<double>(() => Schedule, value); }
        }

        /// <summary>
        /// 进度是否显示
        /// </summary>
        public bool IsScheduleVisibility
        {
            get { return GetValue<bool>(() => IsScheduleVisibility); }
            set { SetValue<bool>(() => IsScheduleVisibility, value); }
        }
        /// <summary>
        /// 成分股交易状态（正常交易标识，停牌标识、不可买标识、不可卖标识、新股标识）例如“正常交易|停牌|不可买|不可卖”
        /// </summary>
        public string ComponentTradeStatus
        {
            // Several states are packed into one string, and nothing here splits it. Code that
            // tests for a single state must parse the text itself.
            get { return GetValue<string>(() => ComponentTradeStatus); }
            set { SetValue<string>(() => ComponentTradeStatus, value); }
        }
        /// <summary>
        /// 状态
        /// </summary>
        public string Status
        {
            get { return GetValue<string>(() => Status); }
            set { SetValue<string>(() => Status, value); }
        }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string ComponentName
        {
            get { return GetValue<string>(() => ComponentName); }
            set { SetValue<string>(() => ComponentName, value); }
        }

        /// <summary>
        /// 替代标志，1-禁止证券上海T+0现金替代，2-禁止证券深圳T+0现金替代，3-融券卖出标识
        /// </summary>
        public char ReplaceFlag
        {
            // Being a char, a code must be compared as a character literal such as '1'. Comparing
            // with the integer 1 matches a control character instead.
            get { return GetValue<char>(() => ReplaceFlag); }
            set { SetValue<char>(() => ReplaceFlag, value); }
        }
        public bool IsReplace
        {
            get { return GetValue<bool>(() => IsReplace); }
            set { SetValue<bool>(() => IsReplace, value); }
        }
        public bool IsReplaceVisibility
        {
            get { return GetValue<bool>(() => IsReplaceVisibility); }
            set { SetValue<bool>(() => IsReplaceVisibility, value); }
        }

        public bool IsPosition
        {
            get { return GetValue<bool>(() => IsPosition); }
            set { SetValue<bool>(() => IsPosition, value); }
        }
        public bool IsPositionVisibility
        {
            get { return GetValue<bool>(() => IsPositionVisibility); }
            set { SetValue<bool>(() => IsPositionVisibility, value); }
        }
        public double ReplaceRatio
        {
            // Stored independently of ReplaceBalance. Neither is computed from the other here.
            get { return GetValue<double>(() => ReplaceRatio); }
            set { SetValue<double>(() => ReplaceRatio, value); }
        }
        public double ReplaceBalance
        {
            get { return GetValue<double>(() => ReplaceBalance); }
            set { SetValue<double>(() => ReplaceBalance, value); }
        }
        /// <summary>
        /// 可用
        /// </summary>
        public int EnableAmount
        {
            get { return GetValue<int>(() => EnableAmount); }
            set { SetValue<int>(() => EnableAmount, value); }
        }

        /// <summary>
        /// 持仓
        /// </summary>
        public int HoldAmount
        {
            // Not linked to EnableAmount, so no check keeps the available quantity within the
            // holding.
            get { return GetValue<int>(() => HoldAmount); }
            set { SetValue<int>(() => HoldAmount, value); }
        }

        /// <summary>
        /// Unlike the properties above, the fields after ComponentUnit are plain auto-properties.
        /// They skip SetValue and any handling it performs.
        /// </summary>
        public string ComponentCode
        {
            get { return GetValue<string>(() => ComponentCode); }
            set { SetValue<string>(() => ComponentCode, value); }
        }
        public int ComponentUnit
        {
            // No quantity in this class is rounded to this unit when set.
            get { return GetValue<int>(() => ComponentUnit); }
            // ComponentEntrustNos below has no initializer, so it stays null until assigned. Code
            // that adds to it must create the list first.
            set { SetValue<int>(() => ComponentUnit, value); }
        }

        /// <summary>
        /// 昨收价
        /// </summary>
        public double PreClose { get; set; }

        /// <summary>
        /// 最新价
        /// </summary>
        public double LastPrice { get; set; }

        /// <summary>
        /// 买一价
        /// </summary>
        public double BuyHandicapPrice { get; set; }

        /// <summary>
        /// 卖一价
        /// </summary>
        public double SellHandicapPrice { get; set; }

        /// <summary>
        /// 计划委托量
        /// </summary>
        public int CalculateEntrustAmount { get; set; }

        /// <summary>
        /// 最后请求Id
        /// </summary>
        public int LastRequestId { get; set; }

        /// <summary>
        /// 成分股委托合同号
        /// </summary>
        public List<string> ComponentEntrustNos { get; set; }
    }
}
