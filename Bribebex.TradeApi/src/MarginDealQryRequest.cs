namespace Bribebex.TradeApi
{
    /// <summary>
    /// Request for margin trades. Its fields mirror MarginEntrustQryRequest, but the market code
    /// here is named Exchange.
    /// </summary>
    public class MarginDealQryRequest:Request
    {
        public MarginDealQryRequest(IUser user) : base(user)
        {
            // Sets the query direction to 0 explicitly; the int default is also 0.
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
        /// 交易市场代码
        /// </summary>
        public string Exchange { get; set; }
    }
}
