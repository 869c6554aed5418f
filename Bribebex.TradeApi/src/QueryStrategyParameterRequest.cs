
/*
 * Holds the scene, provider, strategy, grade and stock filters for querying strategy parameters.
 * The constructor only forwards the user.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询策略参数请求
    /// </summary>
    public class QueryStrategyParameterRequest : Request
    {
        public QueryStrategyParameterRequest(IUser user) : base(user)
        {
        }

        public string ExchangeType { get; set; }

        public string AlgoSceneCode { get; set; }
        
        public int StrategyProviderId { get; set; }

        public int StrategyId { get; set; }
        public string DcuFlag { get; set; }
        /// <summary>
        /// This GradeType gets no preset, so it is 0 unless assigned.
        /// </summary>
        public int GradeType { get; set; }
        public string StockCode { get; set; }
        public string StockName { get; set; }
    }
}
