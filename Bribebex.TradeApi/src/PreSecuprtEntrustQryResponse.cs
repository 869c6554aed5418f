namespace Bribebex.TradeApi
{
    /// <summary>
    /// 预担保品委托查询
    /// </summary>
    public class PreSecuprtEntrustQryResponse : Bribebex.WPF.Core.BindableBase, IResponse
    {
        /// <summary>
        /// 申报日期
        /// </summary>
        public int ApplyDate { get { return GetValue(() => ApplyDate); } set { SetValue(() => ApplyDate, value); } }
        /// <summary>
        /// 委托号
        /// </summary>
        public string EntrustNo { get { return GetValue(() => EntrustNo); } set { SetValue(() => EntrustNo, value); } }
        /// <summary>
        /// 初始化日期
        /// </summary>
        public int InitDate { get { return GetValue(() => InitDate); } set { SetValue(() => InitDate, value); } }
        /// <summary>
        /// 当前时间
        /// </summary>
        public int CurrTime { get { return GetValue(() => CurrTime); } set { SetValue(() => CurrTime, value); } }
        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType { get { return GetValue(() => ExchangeType); } set { SetValue(() => ExchangeType, value); } }
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get { return GetValue(() => StockCode); } set { SetValue(() => StockCode, value); } }
        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName { get { return GetValue(() => StockName); } set { SetValue(() => StockName, value); } }
        /// <summary>
        /// 委托方向
        /// </summary>
        public char EntrustBS { get { return GetValue(() => EntrustBS); } set { SetValue(() => EntrustBS, value); } }
        /// <summary>
        /// 委托类型
        /// </summary>
        public char EntrustType { get { return GetValue(() => EntrustType); } set { SetValue(() => EntrustType, value); } }
        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice { get { return GetValue(() => EntrustPrice); } set { SetValue(() => EntrustPrice, value); } }
        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount { get { return GetValue(() => EntrustAmount); } set { SetValue(() => EntrustAmount, value); } }
        /// <summary>
        /// 场内订单号
        /// </summary>
        public string OrderId { get { return GetValue(() => OrderId); } set { SetValue(() => OrderId, value); } }
        /// <summary>
        /// 订单日期
        /// </summary>
        public int OrderDate { get { return GetValue(() => OrderDate); } set { SetValue(() => OrderDate, value); } }
        /// <summary>
        /// 成交申报编号
        /// </summary>
        public string CbpconferID { get { return GetValue(() => CbpconferID); } set { SetValue(() => CbpconferID, value); } }
        /// <summary>
        /// 交易席位号
        /// </summary>
        public string PropSeatNo { get { return GetValue(() => PropSeatNo); } set { SetValue(() => PropSeatNo, value); } }
        /// <summary>
        /// 股东交易账号
        /// </summary>
        public string StockAccount { get { return GetValue(() => StockAccount); } set { SetValue(() => StockAccount, value); } }
        /// <summary>
        /// 预约减仓预估标识
        /// </summary>
        public char ReductionType { get { return GetValue(() => ReductionType); } set { SetValue(() => ReductionType, value); } }
        /// <summary>
        /// 申报状态
        /// </summary>
        public char ApplyStatus { get { return GetValue(() => ApplyStatus); } set { SetValue(() => ApplyStatus, value); } }
        /// <summary>
        /// 成交状态
        /// </summary>
        public char DealStatus { get { return GetValue(() => DealStatus); } set { SetValue(() => DealStatus, value); } }
        /// <summary>
        /// 原始合同编号
        /// </summary>
        public string ContractId { get { return GetValue(() => ContractId); } set { SetValue(() => ContractId, value); } }
        /// <summary>
        /// 联系人姓名
        /// </summary>
        public string RelationName { get { return GetValue(() => RelationName); } set { SetValue(() => RelationName, value); } }
        /// <summary>
        /// 联系方式
        /// </summary>
        public string RelationTel { get { return GetValue(() => RelationTel); } set { SetValue(() => RelationTel, value); } }
        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp { get { return GetValue(() => EntrustProp); } set { SetValue(() => EntrustProp, value); } }
        /// <summary>
        /// 撤单信息
        /// </summary>
        public string CancelInfo { get { return GetValue(() => CancelInfo); } set { SetValue(() => CancelInfo, value); } }
        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr { get; set; }
        /// <summary>
        /// 委托状态
        /// </summary>
        public char EntrustStatus { get; set; }
    }
}
