namespace TradeApi.Responses
{
    /// <summary>
    /// Error texts that the wait handles set on a reply.
    /// </summary>
    internal static class ReplyDetail
    {
        public const string API_SYNC_REPLY_TIMEOUT = "同步请求响应超时";
    }
}
