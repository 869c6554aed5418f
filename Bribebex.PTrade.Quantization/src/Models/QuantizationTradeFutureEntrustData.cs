/*
 * Holds one row of the day's futures order data for WPF binding. No property has a backing field
 * of its own; each one reads and writes through the GetValue and SetValue methods inherited from
 * BindableBase, passing a lambda that names the property. Every value is a string, a nullable
 * decimal or a bool, and the class does no parsing, arithmetic or checking, so the text of the
 * status, direction and exchange fields is whatever the caller assigns. IsChecked and
 * IsCanWithDraw are plain flags stored beside the order fields, and ErrorMessage is a free string
 * on the same row.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// 当日委托数据
    /// </summary>
    public class QuantizationTradeFutureEntrustData : WPF.Core.BindableBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationTradeFutureEntrustData()
        {
        }

        /// <summary>
        /// 是否选择
        /// </summary>
        public bool IsChecked
        {
            // The lambda points back at IsChecked itself. Calling it from here would re-enter this
            // getter, so it works only as an expression that tells the base class which property
            // is meant. Because the compiler checks the reference, renaming the property updates
            // the key too.
            get { return GetValue(() => IsChecked); }
            // The setter passes the same property expression as the getter. If the two ever named
            // different properties, writes made here would not be what this getter reads back.
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 是否可以撤销
        /// </summary>
        public bool IsCanWithDraw
        {
            get { return GetValue(() => IsCanWithDraw); }
            set { SetValue(() => IsCanWithDraw, value); }
        }

        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo
        {
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
        }

        /// <summary>
        /// 委托时间
        /// </summary>
        public string EntrustTime
        {
            get { return GetValue(() => EntrustTime); }
            set { SetValue(() => EntrustTime, value); }
        }

        /// <summary>
        /// 合约代码
        /// </summary>
        public string FutureCode
        {
            get { return GetValue(() => FutureCode); }
            set { SetValue(() => FutureCode, value); }
        }

        /// <summary>
        /// 委托方向
        /// </summary>
        public string EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public decimal? EntrustPrice
        {
            // This value is nullable, so a missing price stays null instead of becoming 0.
            // Bindings and any code that sums or compares prices must handle null.
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public decimal? EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        /// <summary>
        /// 成交金额
        /// </summary>
        public decimal? BusinessBalance
        {
            get { return GetValue(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value); }
        }

        /// <summary>
        /// 成交数量
        /// </summary>
        public decimal? BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        /// <summary>
        /// 委托状态
        /// </summary>
        public string EntrustStatus
        {
            get { return GetValue(() => EntrustStatus); }
            set { SetValue(() => EntrustStatus, value); }
        }

        /// <summary>
        /// 交易所
        /// </summary>
        public string Exchange
        {
            get { return GetValue(() => Exchange); }
            set { SetValue(() => Exchange, value); }
        }

        /// <summary>
        /// 套保类型
        /// </summary>
        public string HedgeType
        {
            get { return GetValue(() => HedgeType); }
            set { SetValue(() => HedgeType, value); }
        }

        /// <summary>
        /// 方向
        /// </summary>
        public string FuturesDirection
        {
            get { return GetValue(() => FuturesDirection); }
            set { SetValue(() => FuturesDirection, value); }
        }

        /// <summary>
        /// 可撤数量
        /// </summary>
        public decimal? WithDrawAmount
        {
            // This nullable decimal is stored separately from EntrustAmount and BusinessAmount.
            // Nothing here derives it from them, so it changes only when it is assigned.
            get { return GetValue(() => WithDrawAmount); }
            set { SetValue(() => WithDrawAmount, value); }
        }
        
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage
        {
            // This is a plain string with no link to EntrustStatus or IsCanWithDraw. Setting or
            // clearing it leaves every other property of the row unchanged.
            get { return GetValue(() => ErrorMessage); }
            set { SetValue(() => ErrorMessage, value); }
        }
    }
}
