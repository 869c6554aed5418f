/*
 * Defines a record for one row of a historical order query: 26 stored properties plus
 * BusinessType, a read-only string built from three of them. The stored properties have no backing
 * field in the class. Each accessor passes a lambda naming its property to GetValue or SetValue
 * from BindableBase, and each is marked NoInlining, so it runs as a separate call. BusinessType is
 * rebuilt on every read by joining what the EntrustBS, EntrustType and EntrustProp getters return
 * at that moment, and it cannot be assigned. Apart from that, no property depends on another, so
 * they can be set in any order.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using Bribebex.Core;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 信用交易[03857] 信用历史委托取得 [TFundTrdmExtFun::hist_entrust_qry]
    /// </summary>
    public class MarginHisEntrustQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 委托批号
        /// </summary>
        public int BatchNo
        {
            // BatchNo is an int while EntrustNo below is a string, so the two compare differently:
            // numerically here, and by characters there, where "10" sorts before "9".
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => BatchNo);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => BatchNo, value);
        }

        /// <summary>
        /// 委托流水号
        /// </summary>
        public string EntrustNo
        {
            // As in the other accessors, the lambda passed to GetValue refers to this same
            // property. Executing it inside the getter would re-enter the getter, so it only
            // identifies the property.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => EntrustNo);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => EntrustNo, value);
        }

        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => ExchangeType);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => ExchangeType, value);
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
        /// 股东账户
        /// </summary>
        public string StockAccount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => StockAccount);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => StockAccount, value);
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
        /// 买卖方向
        /// </summary>
        public char EntrustBS
        {
            // EntrustBS supplies the first character of BusinessType. A char holds exactly one
            // UTF-16 unit, so a code longer than one character cannot be stored here.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => EntrustBS);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => EntrustBS, value);
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice
        {
            // Prices and balances are double, so decimal values like 0.1 are approximate, and
            // totals across rows can differ from exact decimal sums in the last digits.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => EntrustPrice);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => EntrustPrice, value);
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => EntrustAmount);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => EntrustAmount, value);
        }

        /// <summary>
        /// 成交数量
        /// </summary>
        public int BusinessAmount
        {
            // EntrustAmount, BusinessAmount and WithdrawAmount are independent ints. This class
            // computes no relation among them, so any balance of ordered, filled and withdrawn
            // quantity has to be worked out by the caller.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => BusinessAmount);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => BusinessAmount, value);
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
        /// 成交价格
        /// </summary>
        public double BusinessPrice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => BusinessPrice);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => BusinessPrice, value);
        }

        /// <summary>
        /// 申报合同序号
        /// </summary>
        public int ReportNo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => ReportNo);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => ReportNo, value);
        }

        /// <summary>
        /// 申报时间
        /// </summary>
        public int ReportTime
        {
            // Times and dates are plain ints, accepted without any calendar or clock check. An int
            // keeps no leading zeros, so a value that had one as text needs padding again before
            // display.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => ReportTime);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => ReportTime, value);
        }

        /// <summary>
        /// 委托类别
        /// </summary>
        public char EntrustType
        {
            // EntrustType supplies the second character of BusinessType, placed directly after
            // EntrustBS with no separator.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => EntrustType);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => EntrustType, value);
        }

        /// <summary>
        /// 委托状态
        /// </summary>
        public char EntrustStatus
        {
            // EntrustStatus is a single char with no mapping in this class; its values pass
            // through untouched.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => EntrustStatus);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => EntrustStatus, value);
        }

        /// <summary>
        /// 委托时间
        /// </summary>
        public int EntrustTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => EntrustTime);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => EntrustTime, value);
        }

        /// <summary>
        /// 委托日期
        /// </summary>
        public int EntrustDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => EntrustDate);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => EntrustDate, value);
        }

        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp
        {
            // EntrustProp forms the tail of BusinessType. For example, EntrustBS 'B', EntrustType
            // 'X' and EntrustProp "P1" give "BXP1". If EntrustProp is null, interpolation writes
            // nothing for it, giving "BX".
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => EntrustProp);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => EntrustProp, value);
        }

        /// <summary>
        /// 交易类别
        /// </summary>
        public string TradeName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => TradeName);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => TradeName, value);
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
        /// 取消信息
        /// </summary>
        public string CancelInfo
        {
            // CancelInfo is free text held as it is; nothing here trims or checks it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => CancelInfo);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => CancelInfo, value);
        }

        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr
        {
            // PositionStr is an opaque string; this class neither parses nor builds it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => PositionStr);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => PositionStr, value);
        }

        /// <summary>
        /// 业务类别
        /// </summary>
        public string BusinessType => $"{EntrustBS}{EntrustType}{EntrustProp}";

        /// <summary>
        /// 委托金额
        /// </summary>
        public double EntrustBalance
        {
            // EntrustBalance is stored, not computed from EntrustPrice and EntrustAmount. Nothing
            // in this class updates it when those two change.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => EntrustBalance);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => EntrustBalance, value);
        }

        /// <summary>
        /// 撤单数量
        /// </summary>
        public int WithdrawAmount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => WithdrawAmount);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => WithdrawAmount, value);
        }

        /// <summary>
        /// 清算金额
        /// </summary>
        public double ClearBalance
        {
            // ClearBalance is another stored double with no link to BusinessBalance or
            // EntrustBalance in this class; each of the three is set independently.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => ClearBalance);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => ClearBalance, value);
        }
    }
}
