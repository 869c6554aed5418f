namespace Bribebex.TradeApi
{
    /// <summary>
    /// Request for margin orders, filtered by date, user, branch, market and stock, and paged
    /// through PositionStr and RequestNum.
    /// </summary>
    public class MarginEntrustQryRequest:Request   
    {
        /// <summary>
        /// 构造函数 初始化查询方向
        /// </summary>
        /// <param name="user">用户</param>
        public MarginEntrustQryRequest(IUser user) : base(user)
        {
            // Sets the query direction to 0 explicitly, matching the int default, so callers who
            // never set ActionIn send 0.
            ActionIn = 0;
        }
        /// <summary>
        /// 查询方向
        /// </summary>
        public int ActionIn { get; set; }
        /// <summary>
        /// 初始日期
        /// </summary>
        public int InitDate { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        public int BeginDate { get; set; }
        /// <summary>
        /// 终止日期
        /// </summary>
        public int EndDate { get; set; }
        /// <summary>
        /// 指定操作工号
        /// </summary>
        public int OperatorNo { get; set; }
        /// <summary>
        /// 用户类型
        /// </summary>
        public string UserType { get; set; }
        /// <summary>
        /// 指定客户代码
        /// </summary>
        public int UserId { get; set; }
        /// <summary>
        /// 请求记录数
        /// </summary>
        public int RequestNum { get; set; }
        /// <summary>
        /// 入场席位代码
        /// </summary>
        public string EnBranchNo { get; set; }
        /// <summary>
        /// 升降序标志
        /// </summary>
        public string SortDirection { get; set; }
        /// <summary>
        /// 总处理条数 第一次查询请求必须为“Y”
        /// </summary>
        public string TotalAction { get; set; }
        /// <summary>
        /// 持仓
        /// </summary>
        public string PositionStr { get; set; }
        /// <summary>
        /// 入场券商委托属性
        /// </summary>
        public string EnEntrustProp { get; set; }
        /// <summary>
        /// 禁用委托属性
        /// </summary>
        public string EntrustProp { get; set; }
        /// <summary>
        /// 本地委托号
        /// </summary>
        public string LocateEntrustNo { get; set; }
        /// <summary>
        /// 交易市场代码
        /// </summary>
        public string ExchangeType { get; set; }
        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode { get; set; }
        public char CashGroupProp { get; set; }
        public char EntrustBs { get; set; }
        public string EntrustReference { get; set; }
        public string Exchange { get; set; }
        public string SessionNo { get; set; }
    }
}
