namespace Bribebex.TradeApi
{
    /// <summary>
    /// 普通证券最大可买数量查询响应消息
    /// </summary>
    public class SecuMaxBuyQryResponse : IResponse
    {
        /// <summary>
        /// 可用数量
        /// </summary>
        public int EnableAmount
        {
            // A plain data holder with no change notice; a bound display will not see later edits.
            get;
            set;
        }

        /// <summary>
        /// 可买数量
        /// </summary>
        public int EnableBuyAmount
        {
            get;
            set;
        }

        /// <summary>
        /// 预估最大可买数量
        /// </summary>
        public int HighAmount
        {
            // HighAmount is an estimate, kept separate from EnableBuyAmount so both figures can be
            // shown.
            get;
            set;
        }
    }
}
