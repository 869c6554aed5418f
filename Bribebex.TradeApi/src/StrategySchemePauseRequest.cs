namespace Bribebex.TradeApi
{
    /// <summary>
    /// 策略方案暂停请求
    /// </summary>
    public class StrategySchemePauseRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user"></param>
        public StrategySchemePauseRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// A plain field-backed property with no validation, so a null scheme number is held as is.
        /// </summary>
        private string schemeNo;
        /// <summary>
        /// 方案编号
        /// </summary>
        public string SchemeNo { get { return schemeNo; } set { schemeNo = value; } }

        /// <summary>
        /// Defaults to zero until set; the constructor assigns nothing here.
        /// </summary>
        private int strategyNo;
        /// <summary>
        /// 策略编号
        /// </summary>
        public int StrategyNo { get { return strategyNo; } set { strategyNo = value; } }


    }
}
