/*
 * Lists the kinds of back-test run, with None as the zero default.
 */
namespace Bribebex.PTrade.SmartInvest
{
    #region 回测相关
    public enum BackTestType
    {
        None,
        FactorBackTest,
        FactorStockChoose,
        StrategyBackTest,
        StrategyStockChoose,
    }
    #endregion
}
