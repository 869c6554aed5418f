using TORREBEX.Log;

namespace QUABERIX.Adapter.Quote
{
    /// <summary>
    /// 行情与资讯适配器共用的日志。
    /// </summary>
    public static class QuoteAdapterLogger
    {
        public static IHsLogger Logger
        {
            get { return HsLogger.Instance; }
        }
    }
}
