/*
 * Holds one record from a historical deal query: dates, the security, the direction, the price and
 * amount, order and deal numbers, and two groups of fee and balance figures. Every property stores
 * nothing itself. Its getter and setter pass a lambda naming that property to the GetValue and
 * SetValue methods of the BindableBase base class, so the base class owns all state. No member
 * computes or checks anything, so each value is read back exactly as it was assigned. Implementing
 * IResponse lets an instance be passed wherever that interface is expected.
 */
using System;
using System.Runtime.CompilerServices;
using Bribebex.WPF.Core;
using Newtonsoft.Json;
using Bribebex.TradeApi;
using Newtonsoft.Json.Linq;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Declares no constructor, so instances come from the default one, and each property starts at
    /// whatever GetValue returns for a slot that has never been set.
    /// </summary>
    public class HKHisDealQryResponse : BindableBase, IResponse
    {
        // 初始日期
        public Int32 InitDate
        {
            // NoInlining stops the JIT from inlining this getter, so it stays a separate frame on
            // the call stack. Every accessor in the class carries the same attribute, so a new
            // property should copy it to match the rest.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => InitDate); }
            // The setter passes the new value to SetValue with the same lambda the getter uses.
            // Both halves must name this same property, or a read and a write would address
            // different slots.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => InitDate, value); }
        }
        // 委托日期
        public Int32 EntrustDate
        {
            // Like InitDate, this date is a plain Int32 with no calendar type attached, so turning
            // it into a DateTime is left to whoever reads it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => EntrustDate); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => EntrustDate, value); }
        }
        // 证券代码
        public string StockCode
        {
            // As a string, the code keeps any leading zeros exactly as received. Parsing it to a
            // number would drop them, so "00123" would become 123.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => StockCode); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => StockCode, value); }
        }
        //证券名称
        public string StockName
        {
            // The name is stored as given, with no trimming or length limit applied by the setter.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => StockName); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => StockName, value); }
        }
        // 委托方向
        public Char EntrustBS
        {
            // A Char holds a single UTF-16 code unit, so a direction code longer than one
            // character cannot be stored here.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => EntrustBS); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => EntrustBS, value); }
        }
        // 成交价格
        public Double BusinessPrice
        {
            // Prices and balances are Double, which holds decimal fractions only approximately in
            // binary. For example, 0.1 + 0.2 gives 0.30000000000000004, so round before display
            // and compare these values with a tolerance.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => BusinessPrice); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => BusinessPrice, value); }
        }
        //成交时间
        public Int32 BusinessTime
        {
            // BusinessTime is a bare Int32 with no unit or format enforced here. Its meaning comes
            // from whatever fills it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => BusinessTime); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => BusinessTime, value); }
        }
        // 成交数量
        public Int32 BusinessAmount
        {
            // As an Int32, the amount can reach 2,147,483,647 and can also be negative. The setter
            // checks neither its sign nor its size.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => BusinessAmount); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => BusinessAmount, value); }
        }
        // 委托编号
        public string EntrustNo
        {
            // EntrustNo is a string, while BusinessNo and BusinessId further down are Int32, so an
            // order number and a deal number need a conversion before they can be compared.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => EntrustNo); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => EntrustNo, value); }
        }
        // 发生数量
        public Int32 OccurAmount
        {
            // OccurAmount and PostAmount are separate slots. Neither is derived from the other or
            // from BusinessAmount.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => OccurAmount); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => OccurAmount, value); }
        }
        // 本次金额
        public Double PostBalance
        {
            // No balance here is computed from price and amount. A deal of 1000 at 2.5 does not
            // set BusinessBalance to 2500 by itself; that value must be assigned.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => PostBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => PostBalance, value); }
        }
        // 本次资金金额
        public Double BusinessBalance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => BusinessBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => BusinessBalance, value); }
        }
        // 本次资金余额
        public Double OccurBalance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => OccurBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => OccurBalance, value); }
        }
        // 本次股票数量
        public Int32 PostAmount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => PostAmount); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => PostAmount, value); }
        }
        /// <summary>
        /// Fare0 through Fare3 and FareX are independent slots, and no total is kept. A reader
        /// wanting the sum of charges must add them up itself.
        /// </summary>
        public Double Fare0
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => Fare0); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => Fare0, value); }
        }
        // 交易佣金
        public Double Fare1
        {
            // Like the other fees, this is assigned as a whole value. It is not derived from
            // BusinessBalance or any rate.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => Fare1); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => Fare1, value); }
        }
        // 印花税
        public Double Fare2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => Fare2); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => Fare2, value); }
        }
        // 其它规费
        public Double Fare3
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => Fare3); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => Fare3, value); }
        }
        // 其他
        public Double FareX
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => FareX); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => FareX, value); }
        }
        // 备注
        public string Remark
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => Remark); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => Remark, value); }
        }
        // 换股比率
        public Double ExchangeRate
        {
            // A ratio held as Double loses exactness for values such as 1/3, so converted
            // quantities should be rounded before use.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ExchangeRate); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ExchangeRate, value); }
        }
        // 报盘委托号
        public string OrderId
        {
            // OrderId and EntrustNo are separate strings. Nothing in the class links them or keeps
            // them consistent.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => OrderId); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => OrderId, value); }
        }
        // 成交序号
        public Int32 BusinessNo
        {
            // BusinessNo and BusinessId are both Int32 slots set independently. One is never
            // filled from the other.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => BusinessNo); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => BusinessNo, value); }
        }
        // 成交编号
        public Int32 BusinessId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => BusinessId); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => BusinessId, value); }
        }
        // 汇兑费用
        public Double ExchangeFare
        {
            // ExchangeFare through ExchangeFareX form a second fee group beside Fare0 to FareX. No
            // property sums this group or ties it to the first.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ExchangeFare); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ExchangeFare, value); }
        }
        // 经手费
        public Double ExchangeFare0
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ExchangeFare0); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ExchangeFare0, value); }
        }
        // 证监会费
        public Double ExchangeFare1
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ExchangeFare1); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ExchangeFare1, value); }
        }
        // 附加费
        public Double ExchangeFare2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ExchangeFare2); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ExchangeFare2, value); }
        }
        // 印花税
        public Double ExchangeFare3
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ExchangeFare3); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ExchangeFare3, value); }
        }
        // 交易费
        public Double ExchangeFare4
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ExchangeFare4); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ExchangeFare4, value); }
        }
        // 汇兑佣金
        public Double ExchangeFare5
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ExchangeFare5); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ExchangeFare5, value); }
        }
        // 其他
        public Double ExchangeFare6
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ExchangeFare6); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ExchangeFare6, value); }
        }         
        // 港币其他费用
        public Double ExchangeFareX
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ExchangeFareX); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ExchangeFareX, value); }
        }
        // 清算判断费
        public Double ClearFare0
        {
            // ClearFare0 and StandardFare0 are standalone figures. They are not compared with or
            // derived from Fare1.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ClearFare0); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ClearFare0, value); }
        }
        // 标准佣金
        public Double StandardFare0
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => StandardFare0); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => StandardFare0, value); }
        }
        // 实时时间
        public Int32 CurrTime
        {
            // CurrTime, ReportTime and EntrustTime are separate Int32 slots. None is filled from
            // BusinessTime.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => CurrTime); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => CurrTime, value); }
        }
        /// <summary>
        /// 成交类型名称
        /// </summary>
        public string BusinessName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => BusinessName); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => BusinessName, value); }
        }
        /// <summary>
        /// 成交类型, O/以股易股 D/收取碎股手续费 N/为普通证券买卖成交 K/配售新股 M/两地转托管
        /// </summary>
        public Char BusinessType
        {
            // The setter accepts any Char, so a code outside the listed letters is stored
            // unchanged. Consumers matching on these letters should also handle an unknown code.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => BusinessType); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => BusinessType, value); }
        }
        /// <summary>
        /// 申报时间
        /// </summary>
        public Int32 ReportTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ReportTime); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ReportTime, value); }
        }
        /// <summary>
        /// 持仓属性
        /// </summary>
        public string PositionStr
        {
            // PositionStr is free text kept as received. Nothing here interprets or splits it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => PositionStr); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => PositionStr, value); }
        }
        /// <summary>
        /// 换股标志:* 换股标志
        /// </summary>
        public string ExchangeType
        {
            // Unlike the single-Char type fields, ExchangeType is a string, so it can hold a flag
            // of any length, including an empty one.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ExchangeType); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ExchangeType, value); }
        }
        /// <summary>
        /// 交收日期
        /// </summary>
        public Int32 DateBack
        {
            // DateBack is an Int32 date set independently of InitDate and EntrustDate. Nothing
            // orders or checks them against each other.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => DateBack); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => DateBack, value); }
        }
        /// <summary>
        /// 委托时间
        /// </summary>
        public Int32 EntrustTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => EntrustTime); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => EntrustTime, value); }
        }
        /// <summary>
        /// 成交标识
        /// </summary>
        public string BusinessFlag
        {
            // BusinessFlag is a string, unlike BusinessType, which is a Char. The two codes are
            // separate slots and are not cross-checked.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => BusinessFlag); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => BusinessFlag, value); }
        }
        /// <summary>
        /// 打包数量
        /// </summary>
        public Int32 BusinessCount
        {
            // BusinessCount is its own Int32 slot. It is not derived from BusinessAmount or
            // EntrustAmount.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => BusinessCount); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => BusinessCount, value); }
        }
        /// <summary>
        /// 清算交收金额
        /// </summary>
        public Double ClearBalance
        {
            // ClearBalance is assigned on its own, not computed from BusinessBalance and the fee
            // fields.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ClearBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ClearBalance, value); }
        }
        /// <summary>
        /// 委托数量
        /// </summary>
        public Int32 EntrustAmount
        {
            // EntrustAmount and EntrustPrice describe the order, while BusinessAmount and
            // BusinessPrice describe the deal. For an order of 1000 with a deal of 400 the two
            // amounts differ, and neither is updated from the other.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => EntrustAmount); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => EntrustAmount, value); }
        }
        /// <summary>
        /// 委托价格
        /// </summary>
        public Double EntrustPrice
        {
            // EntrustPrice and BusinessPrice are separate Doubles, so a price difference between
            // order and deal has to be computed by the reader.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => EntrustPrice); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => EntrustPrice, value); }
        }

        /// <summary>
        /// 成交类型：0为非指定交易 3为指定买入交易 9为指定卖出交易
        /// </summary>
        public Char RealType
        {
            // Any Char is accepted even though only '0', '3' and '9' are listed, so an unlisted
            // code is stored as it is.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => RealType); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => RealType, value); }
        }
        /// <summary>
        /// 成交类型为4：T+0当日成交，其他为？当日未成交
        /// </summary>
        public Char RealStatus
        {
            // A Char comparison against the code '4' means the character with value 52. Assigning
            // (char)4 would store a different value and fail that match.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => RealStatus); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => RealStatus, value); }
        }
    }



}
