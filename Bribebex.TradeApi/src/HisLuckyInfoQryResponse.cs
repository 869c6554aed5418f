/*
 * Defines a record for one row of a trade query result: 24 properties of strings, whole numbers
 * and doubles, with no logic beyond storing and returning them. The class declares no backing
 * fields. Every getter and setter hands a lambda naming its property to GetValue or SetValue
 * inherited from BindableBase, so that base type decides where the values are kept. Every accessor
 * is marked NoInlining, so each read or write runs as its own method call with its own stack
 * frame. No property depends on another, so they can be set and read in any order.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using Bribebex.Core;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 信用期权[03851] 可领取中签查询 [TFundTrdmExtFun::trade_his_lucky_info_qry]
    /// </summary>
    public class HisLuckyInfoQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType
        {
            // The lambda refers to this same property, and running it inside the getter would call
            // the getter again. It therefore serves only to name the property for GetValue and
            // SetValue, not to compute a value.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => ExchangeType);
            // Writes go only through SetValue, since the class declares no field that could hold
            // the value instead. Every change to this property therefore passes through the base
            // type.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => ExchangeType, value);
        }

        /// <summary>
        /// 股东代码
        /// </summary>
        public string StockAccount
        {
            // Account identifiers are held as strings, so leading zeros and non-digit characters
            // survive unchanged, unlike in the int-typed fields below.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => StockAccount);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => StockAccount, value);
        }

        /// <summary>
        /// 资金账户
        /// </summary>
        public string FundAccount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => FundAccount);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => FundAccount, value);
        }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => StockCode);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => StockCode, value);
        }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => StockName);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => StockName, value);
        }

        /// <summary>
        /// 操作数量
        /// </summary>
        public int OccurAmount
        {
            // Quantities in this class are int, so they reach at most 2,147,483,647 and cannot
            // hold fractions.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => OccurAmount);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => OccurAmount, value);
        }

        /// <summary>
        /// 成交价格
        /// </summary>
        public double BusinessPrice
        {
            // Prices and amounts of money are double, so decimal values such as 0.1 are stored
            // only approximately. Sums over many rows can drift in the last digits, and tests for
            // exact equality may fail.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => BusinessPrice);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => BusinessPrice, value);
        }

        /// <summary>
        /// 初始日期
        /// </summary>
        public int InitDate
        {
            // Dates are int rather than DateTime, so no calendar check happens on assignment and
            // any whole number is accepted. An int also keeps no leading zeros, so a value that
            // had one as text needs padding again before display.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => InitDate);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => InitDate, value);
        }

        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr
        {
            // PositionStr is kept as an opaque string; nothing in this class parses or builds it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => PositionStr);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => PositionStr, value);
        }

        /// <summary>
        /// IPO中签数量
        /// </summary>
        public int IpoLuckyAmount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => IpoLuckyAmount);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => IpoLuckyAmount, value);
        }

        /// <summary>
        /// 摇号中签日期
        /// </summary>
        public int LuckyDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => LuckyDate);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => LuckyDate, value);
        }

        /// <summary>
        ///申购价格
        /// </summary>
        public double IssuePrice
        {
            // IssuePrice and FxPrice are separate double properties. This class neither copies one
            // into the other nor checks that they agree.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => IssuePrice);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => IssuePrice, value);
        }

        /// <summary>
        /// 摇号未中签数量
        /// </summary>
        public int IpoAccancelAmount
        {
            // IpoAccancelAmount and IpoPacancelAmount are independent ints, and no total or
            // difference among the quantity fields is computed here.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => IpoAccancelAmount);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => IpoAccancelAmount, value);
        }

        /// <summary>
        ///委托日期
        /// </summary>
        public int EntrustDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => EntrustDate);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => EntrustDate, value);
        }

        /// <summary>
        /// IPO 缴款未中签数量
        /// </summary>
        public int IpoPacancelAmount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => IpoPacancelAmount);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => IpoPacancelAmount, value);
        }

        /// <summary>
        /// 发行价格
        /// </summary>
        public double FxPrice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => FxPrice);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => FxPrice, value);
        }

        /// <summary>
        /// 新股中签金额
        /// </summary>
        public double LuckyBalance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => LuckyBalance);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => LuckyBalance, value);
        }

        /// <summary>
        /// 缴款数量
        /// </summary>
        public int JkAmount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => JkAmount);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => JkAmount, value);
        }

        /// <summary>
        /// IPO缩位金额
        /// </summary>
        public double IpoShortBalance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => IpoShortBalance);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => IpoShortBalance, value);
        }

        /// <summary>
        /// 业务日期
        /// </summary>
        public int BusinessDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => BusinessDate);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => BusinessDate, value);
        }

        /// <summary>
        /// 成交金额
        /// </summary>
        public double BusinessBalance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => BusinessBalance);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => BusinessBalance, value);
        }

        /// <summary>
        /// 成交编号
        /// </summary>
        public int BusinessId
        {
            // BusinessId is an int, so it compares numerically. EntrustNo below is a string and
            // compares by characters, where "10" orders before "9".
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => BusinessId);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => BusinessId, value);
        }

        /// <summary>
        /// pc端委托流水号
        /// </summary>
        public string EntrustNo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => EntrustNo);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => EntrustNo, value);
        }

        /// <summary>
        /// 前次中签日期
        /// </summary>
        public int PreLuckyDate
        {
            // PreLuckyDate is a separate int from LuckyDate. No rule in this class relates the
            // two, so a caller comparing them must first check that both were assigned.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => PreLuckyDate);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => PreLuckyDate, value);
        }
    }
}
