using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service
{
    /// <summary>
    /// Evaluates backtest details against a scene. The same BackTestResult and detail list feed the
    /// evaluation, the turning-point (inflexion) analysis and the trend analysis. Period uses the
    /// same codes as the backtest service.
    /// </summary>
    public interface ICalculateService
    {
        /// <summary>
        /// 评估回测结果
        /// </summary>
        /// <param name="result"></param>
        /// <param name="period"></param>
        /// <param name="backtestDetails"></param>
        /// <returns></returns>
        SceneEvaluationModel GetSceneEvaluationModel(BackTestResult result, int period, List<BackTestDetails> backtestDetails);

        /// <summary>
        /// 拐点分析
        /// </summary>
        /// <param name="result"></param>
        /// <param name="scene"></param>
        /// <param name="backtestDetails"></param>
        /// <returns></returns>
        IList<Inflexion> AnalysisInflexion(BackTestResult result, SceneInfo scene, List<BackTestDetails> backtestDetails);

        /// <summary>
        /// 趋势
        /// </summary>
        /// <param name="result"></param>
        /// <param name="scene"></param>
        /// <param name="backtestDetails"></param>
        /// <returns></returns>
        IList<Trend> AnalysisTrend(BackTestResult result, SceneInfo scene, List<BackTestDetails> backtestDetails);
    }
}
