namespace Bribebex.TradeApi
{
    /// <summary>
    /// 深圳指定交易退市股份查询请求
    /// </summary>
    public class SZReductionQryRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user"></param>
        public SZReductionQryRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// Paging cursor, passed as is; it stays null until a caller sets it.
        /// </summary>
        private string positionStr;
        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr { get { return positionStr; } set { positionStr = value; } }

        /// <summary>
        /// Row count with no range check, so zero stays zero.
        /// </summary>
        private int requestNum;
        /// <summary>
        /// 请求行数
        /// </summary>
        public int RequestNum { get { return requestNum; } set { requestNum = value; } }


    }
}
