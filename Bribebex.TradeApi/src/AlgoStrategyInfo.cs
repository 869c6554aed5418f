/*
 * Plain settable record for an algorithm strategy: integer ids, a name, a scene code and a class
 * number.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 算法策略信息
    /// </summary>
    public class AlgoStrategyInfo
    {
        public int StrategyId { get; set; }
        public string StrategyName { get; set; }
        public string AlgoSceneCode { get; set; }
        public int StrategyProviderId { get; set; }
        public int AlgoTcaStrategyClass { get; set; }
    }
}
