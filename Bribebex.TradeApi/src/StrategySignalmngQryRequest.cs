namespace Bribebex.TradeApi
{
    /// <summary>
    /// 策略信号管理查询请求
    /// </summary>
    public class StrategySignalmngQryRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user"></param>
        public StrategySignalmngQryRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// Zero until set, since the constructor leaves it alone.
        /// </summary>
        private int strategyNo;
        /// <summary>
        /// 策略编号
        /// </summary>
        public int StrategyNo { get { return strategyNo; } set { strategyNo = value; } }

        /// <summary>
        /// Paging pairs PositionStr with RequestNum; the string is passed through unchanged and may
        /// be null.
        /// </summary>
        private string positionStr;
        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr { get { return positionStr; } set { positionStr = value; } }

        /// <summary>
        /// No bound is enforced here, so zero or negative counts pass through untouched.
        /// </summary>
        private int requestNum;
        /// <summary>
        /// 请求行数
        /// </summary>
        public int RequestNum { get { return requestNum; } set { requestNum = value; } }


    }
}
