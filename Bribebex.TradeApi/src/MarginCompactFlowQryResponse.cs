/*
 * Holds one row of a margin-contract flow query as a bindable record. The class declares no fields
 * and no logic. Each getter reads through GetValue and each setter writes through SetValue on the
 * BindableBase base, so all state lives in the base class. Each call passes a lambda that names
 * the property itself. Because the lambda refers to the property by symbol rather than by a
 * string, a rename stays in step and a misspelt name fails to compile. Nothing here derives one
 * field from another or checks them against each other, so the figures are only as consistent as
 * the code that fills them.
 */
using System.Linq.Expressions;
 
using Bribebex.WPF.Core;
 
 
 
namespace Bribebex.TradeApi
{
    /// <summary>
    /// The class declares nothing but properties, so anything IResponse requires is supplied by
    /// BindableBase or by the interface itself. New fields should follow the same pattern: a getter
    /// and setter passing a lambda that names the property being declared, not a neighbour.
    /// </summary>
    public class MarginCompactFlowQryResponse : BindableBase, IResponse
    {
        ///<summary>
        ///初始日期
        ///</summary>
        public int InitDate
        {
            // Dates in this record are plain ints with no parsing or range check here, so zero,
            // negative or malformed values are stored and returned unchanged.
            get { return GetValue(() => InitDate); }
            set { this.SetValue(() => InitDate, value); }
        }

        ///<summary>
        ///合约编号
        ///</summary>
        public string CompactId
        {
            // String fields are never trimmed, and a null is never replaced with an empty string.
            // Callers should null-check before calling string methods on CompactId or the other
            // identifiers.
            get { return GetValue(() => CompactId); }
            set { this.SetValue(() => CompactId, value); }
        }

        ///<summary>
        ///客户编号
        ///</summary>
        public string ClientId
        {
            get { return GetValue(() => ClientId); }
            set { this.SetValue(() => ClientId, value); }
        }

        ///<summary>
        ///资金账号
        ///</summary>
        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            set { this.SetValue(() => FundAccount, value); }
        }

        ///<summary>
        ///币种
        ///</summary>
        public string MoneyType
        {
            get { return GetValue(() => MoneyType); }
            set { this.SetValue(() => MoneyType, value); }
        }

        ///<summary>
        ///交易市场
        ///</summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { this.SetValue(() => ExchangeType, value); }
        }

        ///<summary>
        ///股东账号
        ///</summary>
        public string StockAccount
        {
            get { return GetValue(() => StockAccount); }
            set { this.SetValue(() => StockAccount, value); }
        }

        ///<summary>
        ///证券代码
        ///</summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { this.SetValue(() => StockCode, value); }
        }

        ///<summary>
        ///证券名称
        ///</summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { this.SetValue(() => StockName, value); }
        }

        ///<summary>
        ///委托编号
        ///</summary>
        public string EntrustNo
        {
            get { return GetValue(() => EntrustNo); }
            set { this.SetValue(() => EntrustNo, value); }
        }

        ///<summary>
        ///合约类型
        ///</summary>
        public char CompactType
        {
            // This is a char rather than an int or string, so compare it with a character literal.
            // The integer 1 converts to the control character with code 1, not to '1'.
            get { return GetValue(() => CompactType); }
            set { this.SetValue(() => CompactType, value); }
        }

        ///<summary>
        ///操作类型
        ///1024-卖券还款
        ///1025-卖券还券
        ///1026-强制平仓
        ///</summary>
        public int BusinessFlag
        {
            // The listed codes are plain ints with no enum and no check, so any other number,
            // including zero, is stored as is. A switch over 1024, 1025 and 1026 therefore needs a
            // default branch.
            get { return GetValue(() => BusinessFlag); }
            set { this.SetValue(() => BusinessFlag, value); }
        }

        ///<summary>
        ///发生金额
        ///</summary>
        public double OccurBalance
        {
            // Money fields are double, so sums over many flow rows pick up binary rounding. For
            // example, 0.1 + 0.2 yields 0.30000000000000004, so round to the currency's precision
            // before comparing totals for equality or showing them.
            get { return GetValue(() => OccurBalance); }
            set { this.SetValue(() => OccurBalance, value); }
        }

        ///<summary>
        ///发生后金额
        ///</summary>
        public double PostBalance
        {
            // PostBalance is not computed from OccurBalance or from any earlier balance. Each
            // figure is whatever was last set, so a maintainer must not assume the two reconcile.
            get { return GetValue(() => PostBalance); }
            set { this.SetValue(() => PostBalance, value); }
        }

        ///<summary>
        ///发生数量
        ///</summary>
        public int OccurAmount
        {
            // Quantities are int, so a total of many rows kept in an int can pass 2,147,483,647
            // and wrap silently in an unchecked context. Accumulate such sums in a long.
            get { return GetValue(() => OccurAmount); }
            set { this.SetValue(() => OccurAmount, value); }
        }

        ///<summary>
        ///发生后数量
        ///</summary>
        public int PostAmount
        {
            get { return GetValue(() => PostAmount); }
            set { this.SetValue(() => PostAmount, value); }
        }

        ///<summary>
        ///发生费用
        ///</summary>
        public double OccurFare
        {
            // The fare, interest and default-interest pairs follow the same occur/post shape as
            // the balances. Each side is stored independently.
            get { return GetValue(() => OccurFare); }
            set { this.SetValue(() => OccurFare, value); }
        }

        ///<summary>
        ///发生后费用
        ///</summary>
        public double PostFare
        {
            get { return GetValue(() => PostFare); }
            set { this.SetValue(() => PostFare, value); }
        }

        ///<summary>
        ///发生利息
        ///</summary>
        public double OccurInterest
        {
            get { return GetValue(() => OccurInterest); }
            set { this.SetValue(() => OccurInterest, value); }
        }

        ///<summary>
        ///发生后利息
        ///</summary>
        public double PostInterest
        {
            get { return GetValue(() => PostInterest); }
            set { this.SetValue(() => PostInterest, value); }
        }

        ///<summary>
        ///仓位串
        ///</summary>
        public string PositionStr
        {
            // This string is held opaquely; the class never parses or builds it, so its content is
            // passed through unchanged.
            get { return GetValue(() => PositionStr); }
            set { this.SetValue(() => PositionStr, value); }
        }

        ///<summary>
        ///备注
        ///</summary>
        public string Remark
        {
            get { return GetValue(() => Remark); }
            set { this.SetValue(() => Remark, value); }
        }

        ///<summary>
        ///业务名称
        ///</summary>
        public string BusinessName
        {
            get { return GetValue(() => BusinessName); }
            set { this.SetValue(() => BusinessName, value); }
        }

        ///<summary>
        ///成交价格
        ///</summary>
        public double BusinessPrice
        {
            get { return GetValue(() => BusinessPrice); }
            set { this.SetValue(() => BusinessPrice, value); }
        }

        ///<summary>
        ///展期开始日期
        ///</summary>
        public int PcBeginDate
        {
            // Like the other date fields, these two ints are not validated against each other. A
            // begin date later than the end date is stored without complaint.
            get { return GetValue(() => PcBeginDate); }
            set { this.SetValue(() => PcBeginDate, value); }
        }

        ///<summary>
        ///展期结束日期
        ///</summary>
        public int PcEndDate
        {
            get { return GetValue(() => PcEndDate); }
            set { this.SetValue(() => PcEndDate, value); }
        }

        ///<summary>
        ///证券公司股东名称
        ///</summary>
        public string SzdcHolderName
        {
            get { return GetValue(() => SzdcHolderName); }
            set { this.SetValue(() => SzdcHolderName, value); }
        }

        ///<summary>
        ///交易额度
        ///</summary>
        public double CrdtRatio
        {
            get { return GetValue(() => CrdtRatio); }
            set { this.SetValue(() => CrdtRatio, value); }
        }

        ///<summary>
        ///委托金额
        ///委卖-还款-委买-还券-展期-转出-直接还出-外转出
        ///</summary>
        public double EntrustBalance
        {
            // EntrustBalance, EntrustPrice and EntrustAmount are separate values. No product of
            // price and amount is formed or checked here.
            get { return GetValue(() => EntrustBalance); }
            set { this.SetValue(() => EntrustBalance, value); }
        }

        ///<summary>
        ///委托价格
        ///</summary>
        public double EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            set { this.SetValue(() => EntrustPrice, value); }
        }

        ///<summary>
        ///委托数量
        ///委卖-还款-委买-还券
        ///</summary>
        public int EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { this.SetValue(() => EntrustAmount, value); }
        }

        ///<summary>
        ///委托冻结本金
        ///委卖-还券
        ///</summary>
        public double EntrustFrozenBalance
        {
            get { return GetValue(() => EntrustFrozenBalance); }
            set { this.SetValue(() => EntrustFrozenBalance, value); }
        }

        ///<summary>
        ///撤单数量
        ///</summary>
        public int WithdrawAmount
        {
            get { return GetValue(() => WithdrawAmount); }
            set { this.SetValue(() => WithdrawAmount, value); }
        }

        ///<summary>
        ///成交费用
        ///</summary>
        public double BusinessFare
        {
            get { return GetValue(() => BusinessFare); }
            set { this.SetValue(() => BusinessFare, value); }
        }

        ///<summary>
        ///合约状态
        ///1-正常
        ///2-未结算
        ///3-已结算
        ///4-清盘
        ///</summary>
        public char CompactStatus
        {
            // Status is a char, so test CompactStatus == '3' rather than == 3. The default char
            // '\0' matches none of the listed states, so code mapping statuses needs a fallback
            // for it.
            get { return GetValue(() => CompactStatus); }
            set { this.SetValue(() => CompactStatus, value); }
        }

        ///<summary>
        ///合约数量
        ///</summary>
        public int CompactAmount
        {
            get { return GetValue(() => CompactAmount); }
            // The contract amount and balance are stored independently of the real, repaid and
            // today-repaid figures below. No remaining quantity is derived in this class.
            set { this.SetValue(() => CompactAmount, value); }
        }

        ///<summary>
        ///合约金额
        ///委卖-还款-委买-还券-展期-转出-直接还出-外转出
        ///</summary>
        public double CompactBalance
        {
            get { return GetValue(() => CompactBalance); }
            set { this.SetValue(() => CompactBalance, value); }
        }

        ///<summary>
        ///参考盈亏
        ///</summary>
        public double OptTotalMargin
        {
            get { return GetValue(() => OptTotalMargin); }
            set { this.SetValue(() => OptTotalMargin, value); }
        }

        ///<summary>
        ///实际成交金额
        ///</summary>
        public double RealCompactBalance
        {
            get { return GetValue(() => RealCompactBalance); }
            set { this.SetValue(() => RealCompactBalance, value); }
        }

        ///<summary>
        ///实际成交数量
        ///</summary>
        public int RealCompactAmount
        {
            get { return GetValue(() => RealCompactAmount); }
            set { this.SetValue(() => RealCompactAmount, value); }
        }

        ///<summary>
        ///已归还利息
        ///</summary>
        public double RepaidInterest
        {
            get { return GetValue(() => RepaidInterest); }
            set { this.SetValue(() => RepaidInterest, value); }
        }

        ///<summary>
        ///已归还数量
        ///明细归还数量之和
        ///</summary>
        public int RepaidAmount
        {
            // The sum described above is not computed here; the setter stores whatever total it is
            // given. If detail rows are also held elsewhere, the two can disagree.
            get { return GetValue(() => RepaidAmount); }
            set { this.SetValue(() => RepaidAmount, value); }
        }

        ///<summary>
        ///已归还金额
        ///明细归还金额之和，不含利息
        ///</summary>
        public double RepaidBalance
        {
            get { return GetValue(() => RepaidBalance); }
            set { this.SetValue(() => RepaidBalance, value); }
        }

        ///<summary>
        ///尚欠利息
        ///</summary>
        public double CompactInterest
        {
            // Outstanding interest is held apart from RepaidInterest, and nothing here adds them
            // or subtracts one from the other.
            get { return GetValue(() => CompactInterest); }
            set { this.SetValue(() => CompactInterest, value); }
        }

        ///<summary>
        ///年利率
        ///用于计算利息的年化利率，建议提供6位或者更高的精度
        ///</summary>
        public double YearRate
        {
            // A double carries about 15 to 17 significant decimal digits, so six or more digits of
            // rate precision fit. A rate such as 0.065 is still held as the nearest binary value,
            // so interest derived from it needs rounding.
            get { return GetValue(() => YearRate); }
            set { this.SetValue(() => YearRate, value); }
        }

        ///<summary>
        ///展期截至日
        ///</summary>
        public int PostponeEndDate
        {
            get { return GetValue(() => PostponeEndDate); }
            set { this.SetValue(() => PostponeEndDate, value); }
        }

        ///<summary>
        ///开仓日期
        ///</summary>
        public int OpenDate
        {
            get { return GetValue(() => OpenDate); }
            set { this.SetValue(() => OpenDate, value); }
        }

        public int CashgroupNo
        {
            // Stored and read like every other int property; this class gives the value no meaning
            // and applies no check.
            get { return GetValue(() => CashgroupNo); }
            set { this.SetValue(() => CashgroupNo, value); }
        }

        ///<summary>
        ///今日已还金额
        ///</summary>
        public double TodayRepaidBalance
        {
            get { return GetValue(() => TodayRepaidBalance); }
            set { this.SetValue(() => TodayRepaidBalance, value); }
        }

        ///<summary>
        ///今日已还数量
        ///是指当天还款与还券数量，不包括利息
        ///</summary>
        public int TodayRepaidAmount
        {
            // An int like the other quantities. Pair it with TodayRepaidBalance for the money
            // side, since this class keeps no link between the two.
            get { return GetValue(() => TodayRepaidAmount); }
            set { this.SetValue(() => TodayRepaidAmount, value); }
        }

        ///<summary>
        ///流水号
        ///</summary>
        public int SerialNo
        {
            // An int read and written through the base like the rest. Nothing here enforces
            // uniqueness, so two rows can carry the same number.
            get { return GetValue(() => SerialNo); }
            set { this.SetValue(() => SerialNo, value); }
        }

        ///<summary>
        ///委托日期
        ///</summary>
        public int CurrDate
        {
            get { return GetValue(() => CurrDate); }
            set { this.SetValue(() => CurrDate, value); }
        }

        ///<summary>
        ///委托时间
        ///</summary>
        public int CurrTime
        {
            // CurrDate and CurrTime are separate ints; this class never combines them into a
            // DateTime, so sorting by moment needs both fields.
            get { return GetValue(() => CurrTime); }
            set { this.SetValue(() => CurrTime, value); }
        }

        ///<summary>
        ///委托类型
        ///委托类型代码标识，保留扩展用
        ///</summary>
        public char EntrustType
        {
            // Another char code with no listed values; it is stored as given. Compare it with
            // character literals, as for CompactType and CompactStatus.
            get { return GetValue(() => EntrustType); }
            set { this.SetValue(() => EntrustType, value); }
        }

        ///<summary>
        ///发生罚息
        ///</summary>
        public double OccurDefaultInterest
        {
            // Default interest follows the occur/post pair pattern of the fare and interest
            // fields. Post is not computed from occur.
            get { return GetValue(() => OccurDefaultInterest); }
            set { this.SetValue(() => OccurDefaultInterest, value); }
        }

        ///<summary>
        ///发生后罚息
        ///</summary>
        public double PostDefaultInterest
        {
            get { return GetValue(() => PostDefaultInterest); }
            set { this.SetValue(() => PostDefaultInterest, value); }
        }

    }
}
