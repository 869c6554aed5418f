/*
 * Holds a flat record of account, order, trade, fee and date values as bindable properties. Every
 * property reads and writes through the GetValue and SetValue helpers inherited from BindableBase,
 * passing a lambda that names the property itself, so the class declares no backing fields of its
 * own. It also implements IResponse, so a filled-in record can go anywhere that interface is
 * expected. No setter reads, checks or updates any other property, so the values are only as
 * consistent as the code that fills them in.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Ints such as InitDate, EntrustDate and OccurAmount take any value with no range check. Fee
    /// and money fields such as Fare0 through Fare3, FareX and BusinessBalance are double, so they
    /// carry binary floating-point rounding. BizDate, CollectDate and BusinessDate share the same
    /// summary text, as do EntrustAmount and AppAmount, yet each is stored on its own. Setting one
    /// leaves the others unchanged.
    /// </summary>
    public class HisPurchaseMatchQryResponse : BindableBase,IResponse
    {
        /// <summary>
        /// 报盘日期
        /// </summary>
        public int InitDate { get => GetValue(() => InitDate); set => SetValue(() => InitDate, value); }
        /// <summary>
        /// 证券账户
        /// </summary>
        public string StockAccount { get => GetValue(() => StockAccount); set => SetValue(() => StockAccount, value); }
        /// <summary>
        /// 资金账户
        /// </summary>
        public string FundAccount { get => GetValue(() => FundAccount); set => SetValue(() => FundAccount, value); }
        /// <summary>
        /// 委托类别
        /// </summary>
        public int EntrustBS { get => GetValue(() => EntrustBS); set => SetValue(() => EntrustBS, value); }
        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo { get => GetValue(() => EntrustNo); set => SetValue(() => EntrustNo, value); }
        /// <summary>
        /// 顺序号
        /// </summary>
        public int SerialNo { get => GetValue(() => SerialNo); set => SetValue(() => SerialNo, value); }
        /// <summary>
        /// 发生数量
        /// </summary>
        public int OccurAmount { get => GetValue(() => OccurAmount); set => SetValue(() => OccurAmount, value); }
        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType { get => GetValue(() => ExchangeType); set => SetValue(() => ExchangeType, value); }
        /// <summary>
        /// 证券代码	
        /// </summary>
        public string StockCode { get => GetValue(() => StockCode); set => SetValue(() => StockCode, value); }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get => GetValue(() => Remark); set => SetValue(() => Remark, value); }
        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount { get => GetValue(() => EntrustAmount); set => SetValue(() => EntrustAmount, value); }
        /// <summary>
        /// 持仓查询串
        /// </summary>
        public string PositionStr { get => GetValue(() => PositionStr); set => SetValue(() => PositionStr, value); }
        /// <summary>
        /// 委托日期
        /// </summary>
        public int EntrustDate { get => GetValue(() => EntrustDate); set => SetValue(() => EntrustDate, value); }
        /// <summary>
        /// 证券名称	
        /// </summary>
        public string StockName { get => GetValue(() => StockName); set => SetValue(() => StockName, value); }
        /// <summary>
        /// 成交数量
        /// </summary>
        public int BusinessAmount { get => GetValue(() => BusinessAmount); set => SetValue(() => BusinessAmount, value); }
        /// <summary>
        /// 成交序号
        /// </summary>
        public int BusinessId { get => GetValue(() => BusinessId); set => SetValue(() => BusinessId, value); }
        /// <summary>
        /// 成交日期
        /// </summary>
        public int BizDate { get => GetValue(() => BizDate); set => SetValue(() => BizDate, value); }
        /// <summary>
        /// 标准佣金
        /// </summary>
        public double StandardFare0 { get => GetValue(() => StandardFare0); set => SetValue(() => StandardFare0, value); }
        /// <summary>
        /// 佣金
        /// </summary>
        public double Fare0 { get => GetValue(() => Fare0); set => SetValue(() => Fare0, value); }
        /// <summary>
        /// 印花税
        /// </summary>
        public double Fare1 { get => GetValue(() => Fare1); set => SetValue(() => Fare1, value); }
        /// <summary>
        /// 过户费
        /// </summary>
        public double Fare2 { get => GetValue(() => Fare2); set => SetValue(() => Fare2, value); }
        /// <summary>
        /// 经手费
        /// </summary>
        public double Fare3 { get => GetValue(() => Fare3); set => SetValue(() => Fare3, value); }
        /// <summary>
        /// 附加费用
        /// </summary>
        public double FareX { get => GetValue(() => FareX); set => SetValue(() => FareX, value); }
        /// <summary>
        /// 转托管费
        /// </summary>
        public double ExchangeFare6 { get => GetValue(() => ExchangeFare6); set => SetValue(() => ExchangeFare6, value); }
        /// <summary>
        /// 其他费
        /// </summary>
        public double OtherFare { get => GetValue(() => OtherFare); set => SetValue(() => OtherFare, value); }
        /// <summary>
        /// 利息金额
        /// </summary>
        public double InterestBalance { get => GetValue(() => InterestBalance); set => SetValue(() => InterestBalance, value); }
        /// <summary>
        /// 清算费用
        /// </summary>
        public double ClearFare0 { get => GetValue(() => ClearFare0); set => SetValue(() => ClearFare0, value); }
        /// <summary>
        /// 买卖标志
        /// </summary>
        public char BusinessType { get => GetValue(() => BusinessType); set => SetValue(() => BusinessType, value); }
        /// <summary>
        /// 手续费
        /// </summary>
        public double ExchangeFare0 { get => GetValue(() => ExchangeFare0); set => SetValue(() => ExchangeFare0, value); }
        /// <summary>
        /// 证管费
        /// </summary>
        public double ExchangeFare2 { get => GetValue(() => ExchangeFare2); set => SetValue(() => ExchangeFare2, value); }
        /// <summary>
        /// 登记费
        /// </summary>
        public double ExchangeFare3 { get => GetValue(() => ExchangeFare3); set => SetValue(() => ExchangeFare3, value); }
        /// <summary>
        /// 成交日期
        /// </summary>
        public int CollectDate { get => GetValue(() => CollectDate); set => SetValue(() => CollectDate, value); }
        /// <summary>
        /// 委托数量
        /// </summary>
        public int AppAmount { get => GetValue(() => AppAmount); set => SetValue(() => AppAmount, value); }
        /// <summary>
        /// Being a string, this value is kept exactly as given, leading zeros or non-digit
        /// characters included, like the other identifiers here such as EntrustNo, OrderId and
        /// AssignNo.
        /// </summary>
        public string BeginIssueNo { get => GetValue(() => BeginIssueNo); set => SetValue(() => BeginIssueNo, value); }
        /// <summary>
        /// 合同序号
        /// </summary>
        public string OrderId { get => GetValue(() => OrderId); set => SetValue(() => OrderId, value); }
        /// <summary>
        /// 成交日期
        /// </summary>
        public int BusinessDate { get => GetValue(() => BusinessDate); set => SetValue(() => BusinessDate, value); }
        /// <summary>
        /// 成交价格
        /// </summary>
        public double BusinessPrice { get => GetValue(() => BusinessPrice); set => SetValue(() => BusinessPrice, value); }
        /// <summary>
        /// 成交金额
        /// </summary>
        public double BusinessBalance { get => GetValue(() => BusinessBalance); set => SetValue(() => BusinessBalance, value); }
        /// <summary>
        /// 币种
        /// </summary>
        public string MoneyType { get => GetValue(() => MoneyType); set => SetValue(() => MoneyType, value); }
        /// <summary>
        /// 分红日期
        /// </summary>
        public int AssignDate { get => GetValue(() => AssignDate); set => SetValue(() => AssignDate, value); }
        /// <summary>
        /// 分红单号
        /// </summary>
        public string AssignNo { get => GetValue(() => AssignNo); set => SetValue(() => AssignNo, value); }
        /// <summary>
        /// From here on the properties use block-bodied get and set instead of expression bodies.
        /// They still go through the same GetValue and SetValue calls with a self-naming lambda, so
        /// they are stored and read the same way as the properties above.
        /// </summary>
        public int BusiMarkAmount { get { return GetValue(() => BusiMarkAmount); } set { SetValue(() => BusiMarkAmount, value); } }
        /// <summary>
        /// BusinessTime, like EntrustTime below, is a plain int kept apart from the int date fields
        /// above. Nothing in this class joins a time to its date.
        /// </summary>
        public int BusinessTime { get { return GetValue(() => BusinessTime); } set { SetValue(() => BusinessTime, value); } }
        /// <summary>
        /// ClientId and ClientName are stored independently of FundAccount and StockAccount. No
        /// setter here checks that they belong together.
        /// </summary>
        public string ClientId { get { return GetValue(() => ClientId); } set { SetValue(() => ClientId, value); } }
        public string ClientName { get { return GetValue(() => ClientName); } set { SetValue(() => ClientName, value); } }
        /// <summary>
        /// CompactId also appears on MarginEntrustResponse, but there it is a plain auto-property.
        /// Here it is held through BindableBase like every other property in this class.
        /// </summary>
        public string CompactId { get { return GetValue(() => CompactId); } set { SetValue(() => CompactId, value); } }
        /// <summary>
        /// A double, so fractional amounts are kept, subject to floating-point rounding.
        /// </summary>
        public double DeliveryBalance { get { return GetValue(() => DeliveryBalance); } set { SetValue(() => DeliveryBalance, value); } }
        public int EntrustTime { get { return GetValue(() => EntrustTime); } set { SetValue(() => EntrustTime, value); } }
        /// <summary>
        /// A separate int from BusinessAmount, OccurAmount and BusiMarkAmount. No setter here
        /// derives one from another.
        /// </summary>
        public int IpoMatchAmount { get { return GetValue(() => IpoMatchAmount); } set { SetValue(() => IpoMatchAmount, value); } }
        /// <summary>
        /// KamatchChangeBalance and MatchaccBalance on the next line are both doubles. Neither is
        /// computed from the trade fields above; each holds only what is assigned.
        /// </summary>
        public double KamatchChangeBalance { get { return GetValue(() => KamatchChangeBalance); } set { SetValue(() => KamatchChangeBalance, value); } }
        public double MatchaccBalance { get { return GetValue(() => MatchaccBalance); } set { SetValue(() => MatchaccBalance, value); } }
        /// <summary>
        /// Typed double despite the Count in its name, so it can hold fractional values.
        /// </summary>
        public double RateCount { get { return GetValue(() => RateCount); } set { SetValue(() => RateCount, value); } }
    }
}
