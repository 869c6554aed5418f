using System.Threading.Tasks;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// The wait flag defaults to true, so callers that pass nothing get its waiting behaviour.
    /// </summary>
    public interface IQueryService
    {
        /// <summary>
        /// 发起查询请求
        /// </summary>
        /// <param name="wait"></param>
        /// <returns></returns>
        Task<Reply> Query(bool wait = true);
    }
}
