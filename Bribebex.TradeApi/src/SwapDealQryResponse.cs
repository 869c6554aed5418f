/*
 * Holds one row of a swap deal query result as a data object for display. The class derives from a
 * bindable base class. Roughly half its properties keep their value through that base class's
 * GetValue and SetValue helpers. The rest, such as BatchNo, CoveredFlag, the various Trans
 * descriptions, AssetProp, RepurchaseDate and ExportTime, are plain auto-properties that never
 * reach the base class. Nothing in the class computes or checks a value. Each property holds
 * exactly what its caller assigns, and related fields such as amounts, prices and their
 * descriptions are never kept in step with one another.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Also implements IResponse, so it can be handed around wherever that interface is expected.
    /// It has no constructor, so every property starts at its type default until assigned: null for
    /// strings, 0 for numbers and '\0' for chars.
    /// </summary>
    public class SwapDealQryResponse: Bribebex.WPF.Core.BindableBase, IResponse
    {
        /// <summary>
        /// 	批次号
        /// </summary>
        public string BatchNo { get; set; }
        /// <summary>
        /// 	资金账号
        /// </summary>
        public string FundAccount
        {
            // The lambda passed to GetValue names the property itself, and the base class uses it
            // to find the stored value. The getter and setter lambdas must name the same property,
            // or reads and writes would address different slots.
            get { return GetValue(() => FundAccount); }
            // Assignment goes through the base class. Any behaviour it adds on set therefore
            // applies to this property and not to the auto-properties declared alongside it.
            set { SetValue(() => FundAccount, value); }
        }
        /// <summary>
        /// 	合约编号
        /// </summary>
        public string ContractId
        {
            get { return GetValue(() => ContractId); }
            set { SetValue(() => ContractId, value); }
        }
        /// <summary>
        /// 	互换合约编号
        /// </summary>
        public string UltraContractId
        {
            get { return GetValue(() => UltraContractId); }
            set { SetValue(() => UltraContractId, value); }
        }
        /// <summary>
        /// 	合约日期
        /// </summary>
        public int InitDate
        {
            // Stored as a plain int with no parsing or range check. A row whose date was never
            // filled reads back as 0 rather than null.
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }
        /// <summary>
        /// 	合约类型
        /// </summary>
        public char RealType
        {
            // An unset char reads as '\0'. A consumer testing this flag against known codes must
            // treat that value as "not provided".
            get { return GetValue(() => RealType); }
            set { SetValue(() => RealType, value); }
        }
        /// <summary>
        /// 	合约状态
        /// </summary>
        public char RealStatus
        {
            get { return GetValue(() => RealStatus); }
            set { SetValue(() => RealStatus, value); }
        }
        /// <summary>
        /// 	母合约编号
        /// </summary>
        public string ParentContractId { 
            get { return GetValue(() => ParentContractId); }
            set { SetValue(() => ParentContractId, value); }
        }
        /// <summary>
        /// 	子合约编号
        /// </summary>
        public string SubContractId
        {
            get { return GetValue(() => SubContractId); }
            set { SetValue(() => SubContractId, value); }
        }
        /// <summary>
        /// 	交易类型
        /// </summary>
        public string ExchangeType { 
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }
        /// <summary>
        /// 	备兑标志
        /// </summary>
        public string CoveredFlag { get; set; }
        /// <summary>
        /// 	备兑标志描述
        /// </summary>
        public string CoveredFlagTrans { get; set; }
        /// <summary>
        /// 	投机套保标志
        /// </summary>
        public string HedgeType { get; set; }
        /// <summary>
        /// 	回转限制
        /// </summary>
        public int FexMinVolume { get; set; }
        /// <summary>
        /// 	资产性质
        /// </summary>
        public char AssetProp { get; set; }
        /// <summary>
        /// 	证券类别
        /// </summary>
        public char AssetType
        {
            get { return GetValue(() => AssetType); }
            set { SetValue(() => AssetType, value); }
        }
        /// <summary>
        /// 	证券代码
        /// </summary>
        public string SecurityCode
        {
            get { return GetValue(() => SecurityCode); }
            set { SetValue(() => SecurityCode, value); }
        }
        /// <summary>
        /// 	开平标志
        /// </summary>
        public string EntrustOC { get; set; }
        /// <summary>
        /// 	开平标志描述
        /// </summary>
        public string EntrustOCTrans { get; set; }
        /// <summary>
        /// 	委托方向
        /// </summary>
        public int OrderSide
        {
            // The numeric side code and its text in OrderSideTrans are independent. Setting this
            // property does not update the description, and the description, being an
            // auto-property, stays outside the base class's set handling.
            get { return GetValue(() => OrderSide); }
            set { SetValue(() => OrderSide, value); }
        }
        /// <summary>
        /// 	委托方向描述
        /// </summary>
        public string OrderSideTrans { get; set; }
        /// <summary>
        /// 	市场代码描述
        /// </summary>
        public string ExchangeTypeTrans { get; set; }
        /// <summary>
        /// 	委托属性
        /// </summary>
        public string EntrustProp { get; set; }
        /// <summary>
        /// 	委托属性描述
        /// </summary>
        public string EntrustPropTrans { get; set; }
        /// <summary>
        /// 	委托类别
        /// </summary>
        public string EntrustType { get; set; }
        /// <summary>
        /// 	委托类别描述
        /// </summary>
        public string EntrustTypeTrans { get; set; }
        /// <summary>
        /// 	成交数量
        /// </summary>
        public int BusinessAmount
        {
            // Whole-number fill quantity. BusinessAmountDouble is stored separately, so assigning
            // 100 here leaves that property at whatever it held before, 0 by default.
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }
        /// <summary>
        /// 	成交价格
        /// </summary>
        public double BusinessPrice
        {
            // Price, amount and BusinessBalance are each stored as given, and no code multiplies
            // them. A row with 100 at 10.5 shows 1050 in BusinessBalance only if the caller
            // assigns it.
            get { return GetValue(() => BusinessPrice); }
            set { SetValue(() => BusinessPrice, value); }
        }
        /// <summary>
        /// 	成交时间
        /// </summary>
        public int BusinessTime
        {
            get { return GetValue(() => BusinessTime); }
            set { SetValue(() => BusinessTime, value); }
        }
        /// <summary>
        /// 	成交编号
        /// </summary>
        public string BusinessId
        {
            get { return GetValue(() => BusinessId); }
            set { SetValue(() => BusinessId, value); }
        }
        /// <summary>
        /// 	成交金额
        /// </summary>
        public double BusinessBalance
        {
            // Fill value as a double, kept apart from the quantity and price above and never
            // recomputed from them.
            get { return GetValue(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value); }
        }
        /// <summary>
        /// 	合同序号
        /// </summary>
        public string OrderId
        {
            get { return GetValue(() => OrderId); }
            set { SetValue(() => OrderId, value); }
        }
        /// <summary>
        /// 	申报编号
        /// </summary>
        public string PositionStr
        {
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }
        /// <summary>
        /// 	申报单编号
        /// </summary>
        public string WithdrawNo
        {
            get { return GetValue(() => WithdrawNo); }
            set { SetValue(() => WithdrawNo, value); }
        }
        /// <summary>
        /// 	成份股标志
        /// </summary>
        public string CompoFlag
        {
            get { return GetValue(() => CompoFlag); }
            set { SetValue(() => CompoFlag, value); }

        }
        /// <summary>
        /// 	股东代码
        /// </summary>
        public string AccountCode { 
            get { return GetValue(() => AccountCode); }
            set { SetValue(() => AccountCode, value); }
        }
        /// <summary>
        /// 	交易单元代码
        /// </summary>
        public string AssetNo
        {
            get { return GetValue(() => AssetNo); }
            set { SetValue(() => AssetNo, value); }
        }
        /// <summary>
        /// 	客户代码
        /// </summary>
        public string ClientId
        {
            get { return GetValue(() => ClientId); }
            set { SetValue(() => ClientId, value); }
        }
        /// <summary>
        /// 	平均价格
        /// </summary>
        public double AvgPx
        {
            // AvgPx is whatever the caller assigns. It is not derived from CumQty or the
            // individual fill prices, so it can disagree with them.
            get { return GetValue(() => AvgPx); }
            set { SetValue(() => AvgPx, value); }
        }
        /// <summary>
        /// 	订单状态
        /// </summary>
        public char OrderStatus { 
            get { return GetValue(() => OrderStatus); }
            set { SetValue(() => OrderStatus, value); }
        }
        /// <summary>
        /// 	委托号
        /// </summary>
        public string EntrustReference
        {
            get { return GetValue(() => EntrustReference); }
            set { SetValue(() => EntrustReference, value); }
        }
        /// <summary>
        /// 	撤单说明
        /// </summary>
        public string CancelInfo
        {
            get { return GetValue(() => CancelInfo); }
            set { SetValue(() => CancelInfo, value); }
        }
        /// <summary>
        /// 	总成交数量
        /// </summary>
        public int CumQty
        {
            // Cumulative quantity, held independently of BusinessAmount. For a single fill of 100
            // after an earlier 200, this reads 300 only if the caller sets it that way.
            get { return GetValue(() => CumQty); }
            set { SetValue(() => CumQty, value); }
        }
        /// <summary>
        /// 	委托日期
        /// </summary>
        public int EntrustDate
        {
            get { return GetValue(() => EntrustDate); }
            set { SetValue(() => EntrustDate, value); }
        }
        /// <summary>
        /// 	证券名称
        /// </summary>
        public string SecurityName
        {
            get { return GetValue(() => SecurityName); }
            set { SetValue(() => SecurityName, value); }
        }
        /// <summary>
        /// 	币种代码
        /// </summary>
        public string MoneyType
        {
            get { return GetValue(() => MoneyType); }
            set { SetValue(() => MoneyType, value); }
        }

        /// <summary>
        /// Carries no summary comment, unlike the other members. It is a separate double slot
        /// alongside the int BusinessAmount, meant for fractional quantities that an int cannot
        /// hold, and neither property reads or writes the other.
        /// </summary>
        public double BusinessAmountDouble
        {
            get { return GetValue(() => BusinessAmountDouble); }
            set { SetValue(() => BusinessAmountDouble, value); }
        }
        /// <summary>
        /// 	操作日期
        /// </summary>
        public int RepurchaseDate { get; set; }
        /// <summary>
        /// 	转换编号
        /// </summary>
        public string SchemeCode { get; set; }
        /// <summary>
        /// 	业务时间
        /// </summary>
        public string ExportTime { get; set; }
    }
}
