namespace Bribebex.TradeApi
{
    /// <summary>
    /// 策略信号请求
    /// </summary>
    public class StratetgySignalRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user"></param>
        public StratetgySignalRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// An int date with no format check; it defaults to zero.
        /// </summary>
        private int createDate;
        /// <summary>
        /// 创建日期
        /// </summary>
        public int CreateDate { get { return createDate; } set { createDate = value; } }

        /// <summary>
        /// Row count with no bounds check.
        /// </summary>
        private int requestNum;
        /// <summary>
        /// 请求行数
        /// </summary>
        public int RequestNum { get { return requestNum; } set { requestNum = value; } }

        /// <summary>
        /// The property name spelling is part of the public surface, so renaming it breaks callers.
        /// </summary>
        private string psitionStr;
        /// <summary>
        /// 定位串
        /// </summary>
        public string PsitionStr { get { return psitionStr; } set { psitionStr = value; } }


    }
}
