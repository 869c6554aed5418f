
/*
 * Holds the exchange type and algorithmic trading scene for querying strategy information.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询策略信息
    /// </summary>
    public class QueryStrategyInfoRequest : Request
    {
        public QueryStrategyInfoRequest(IUser user) : base(user)
        {
            // The scene code starts as Command.S_LevelOne, so requests that leave it alone query
            // that scene.
            AlgoSceneCode = Bribebex.TradeApi.Command.S_LevelOne;
        }

        /// <summary>
        /// 市场类别
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 算法交易场景
        /// </summary>
        public string AlgoSceneCode { get; set; }
    }
}
