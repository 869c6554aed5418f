namespace Bribebex.TradeApi
{
    /// <summary>
    /// 策略股票查看请求
    /// </summary>
    public class StrategyStockCheckRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user"></param>
        public StrategyStockCheckRequest(IUser user) : base(user)
        {
        }

    }
}
