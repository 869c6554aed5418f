using System.Collections.Generic;

namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 指数快照所带的领涨、领跌成分股。
    /// </summary>
    public class RiseFallLeaders
    {
        public List<QuoteSnapshot> RiseLeaders { get; set; }
        public List<QuoteSnapshot> FallLeaders { get; set; }
    }
}
