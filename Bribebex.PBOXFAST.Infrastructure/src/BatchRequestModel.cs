using Bribebex.TradeApi;


namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 批量请求
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BatchRequestModel<T> where T : Response, new()
    {
        /// <summary>
        /// 事件
        /// </summary>
        public BatchEvent Event { get; set; }
        /// <summary>
        /// 参数
        /// </summary>
        public Reply<T> Reply { get; private set; }

        /// <summary>
        /// Reply is made once and has a private setter, so callers fill this instance rather than
        /// replace it.
        /// </summary>
        public BatchRequestModel()
        {
            this.Reply = new Reply<T>();
        }
    }

}
