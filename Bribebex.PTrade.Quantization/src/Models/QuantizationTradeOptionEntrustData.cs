/*
 * Holds one row of the day's option order data for WPF binding. Every value is stored through the
 * GetValue and SetValue methods inherited from BindableBase instead of in a field. It follows the
 * futures order row, but most members carry an Option prefix, so a binding path written for the
 * futures row will not resolve here. StockCode, EntrustProp and CoveredFlag have no prefix, and
 * there is no ErrorMessage member. Amounts and prices are nullable decimals and the remaining
 * values are strings or bools, with no parsing or checks in the class.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// 当日委托数据
    /// </summary>
    public class QuantizationTradeOptionEntrustData : WPF.Core.BindableBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationTradeOptionEntrustData()
        {
        }

        /// <summary>
        ///  是否选择
        /// </summary>
        public bool OptionIsChecked
        {
            // The lambda refers to OptionIsChecked itself, so it works only as an expression that
            // identifies the property to the base class. A rename keeps the getter, the setter and
            // the key in step because the compiler checks the reference.
            get { return GetValue(() => OptionIsChecked); }
            set { SetValue(() => OptionIsChecked, value); }
        }

        /// <summary>
        /// 是否可以撤销
        /// </summary>
        public bool OptionIsCanWithDraw
        {
            get { return GetValue(() => OptionIsCanWithDraw); }
            set { SetValue(() => OptionIsCanWithDraw, value); }
        }

        /// <summary>
        /// 委托编号(内部编号)
        /// </summary>
        public string OptionEntrustNo
        {
            // The order number is held as a string. It is kept exactly as given, including any
            // leading zeros, and comparisons on it are text comparisons, not numeric ones.
            get { return GetValue(() => OptionEntrustNo); }
            set { SetValue(() => OptionEntrustNo, value); }
        }

        /// <summary>
        /// 期权代码(合约代码)
        /// </summary>
        public string OptionCode
        {
            get { return GetValue(() => OptionCode); }
            set { SetValue(() => OptionCode, value); }
        }

        /// <summary>
        /// 期权名称
        /// </summary>
        public string OptionName
        {
            get { return GetValue(() => OptionName); }
            set { SetValue(() => OptionName, value); }
        }

        /// <summary>
        /// 标的代码(交易代码)
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 委托时间
        /// </summary>
        public string OptionEntrustTime
        {
            get { return GetValue(() => OptionEntrustTime); }
            set { SetValue(() => OptionEntrustTime, value); }
        }

        /// <summary>
        /// 委托状态
        /// </summary>
        public string OptionEntrustStatus
        {
            get { return GetValue(() => OptionEntrustStatus); }
            set { SetValue(() => OptionEntrustStatus, value); }
        }
        /// <summary>
        /// 委托买卖
        /// </summary>
        public string OptionEntrustBS
        {
            // OptionEntrustBS and OptionDirection are two separate strings. Setting one does not
            // fill in or check the other.
            get { return GetValue(() => OptionEntrustBS); }
            set { SetValue(() => OptionEntrustBS, value); }
        }
        /// <summary>
        /// 委托方向
        /// </summary>
        public string OptionDirection
        {
            get { return GetValue(() => OptionDirection); }
            set { SetValue(() => OptionDirection, value); }
        }

        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp
        {
            get { return GetValue(() => EntrustProp); }
            set { SetValue(() => EntrustProp, value); }
        }

        /// <summary>
        /// 帐户类型
        /// </summary>
        public string CoveredFlag
        {
            get { return GetValue(() => CoveredFlag); }
            set { SetValue(() => CoveredFlag, value); }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public decimal? OptionEntrustPrice
        {
            // Null here means no price was supplied, which is not the same as a price of 0. Code
            // that reads this value must test HasValue before doing arithmetic with it.
            get { return GetValue(() => OptionEntrustPrice); }
            set { SetValue(() => OptionEntrustPrice, value); }
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public decimal? OptionEntrustAmount
        {
            get { return GetValue(() => OptionEntrustAmount); }
            set { SetValue(() => OptionEntrustAmount, value); }
        }

        /// <summary>
        /// 成交金额
        /// </summary>
        public decimal? OptionBusinessBalance
        {
            get { return GetValue(() => OptionBusinessBalance); }
            set { SetValue(() => OptionBusinessBalance, value); }
        }

        /// <summary>
        /// 成交数量
        /// </summary>
        public decimal? OptionBusinessAmount
        {
            get { return GetValue(() => OptionBusinessAmount); }
            set { SetValue(() => OptionBusinessAmount, value); }
        }

        /// <summary>
        /// 交易所
        /// </summary>
        public string OptionExchange
        {
            get { return GetValue(() => OptionExchange); }
            set { SetValue(() => OptionExchange, value); }
        }

        /// <summary>
        /// 可撤数量
        /// </summary>
        public decimal? OptionWithDrawAmount
        {
            // OptionWithDrawAmount is stored on its own and is not kept in line with
            // OptionIsCanWithDraw or with the entrust and business amounts. Each of these must be
            // set separately.
            get { return GetValue(() => OptionWithDrawAmount); }
            set { SetValue(() => OptionWithDrawAmount, value); }
        }
    }
}
