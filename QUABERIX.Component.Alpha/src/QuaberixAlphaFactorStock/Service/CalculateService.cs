/*
 * Computes evaluation figures for a backtest from its detail records. GetSceneEvaluationModel
 * formats the summary statistics of the last record. AnalysisInflexion walks the benchmark return
 * series in date order, optionally clipped to a scene's time window, and marks the endpoints plus
 * local peaks (Convex) and troughs (Concave). AnalysisTrend takes those turning points and merges
 * moves larger than the configured UpDownRate into rising and falling trends. The context is only
 * used to read system settings.
 */
using QUABERIX.Component.Alpha.Common.Enums;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service;
using System;
using System.Linq;
using System.Collections.Generic;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service
{
    /// <summary>
    /// 评估系统计算服务
    /// </summary>
    class CalculateService : ICalculateService
    {
        /// <summary>
        /// Used only in AnalysisTrend, to query the stored SysSettingModel.
        /// </summary>
        private AlphaContext _context;
        public CalculateService(AlphaContext context)
        {
            _context = context;
        }
        /// <summary>
        /// 生成综合得分信息(和【统计概要】模块用到的指标一致)
        /// </summary>
        public SceneEvaluationModel GetSceneEvaluationModel(BackTestResult result, int period, List<BackTestDetails> backtestDetails)
        {
            SceneEvaluationModel model = new SceneEvaluationModel();
            model.Key = result.Key;
            model.ModeName = result.BackTestParameter.ModelName;
            model.StockPool = result.BackTestParameter.StockPoolName;
            // A null or empty detail list returns a model with only the key, model name and stock
            // pool filled in.
            var last = backtestDetails?.LastOrDefault();
            if (last == null)
                return model;
            int moleculeByPeriod = DateTimeHelper.GetMoleculeByPeriod(period);
            // Returns are in percent, so the annualised rate is ((1 +
            // R/100)^(moleculeByPeriod/Count) - 1) * 100. For example, R = 21 with a ratio of 0.5
            // gives (1.21^0.5 - 1) * 100 = 10.
            model.YearRate = ((Math.Pow(1 + last.AlgorithmPeriodReturn / 100,
                moleculeByPeriod / (double)backtestDetails.Count) - 1) * 100).DoubleToString();
            // The monthly rate is the annualised figure divided by 12, not a compounded monthly
            // rate, so an annual 12 becomes 1.
            model.MonthRate = ((Math.Pow(1 + last.AlgorithmPeriodReturn / 100,
                    moleculeByPeriod / (double)backtestDetails.Count) - 1) * 100 / 12).DoubleToString();
            model.InfoRate = last.Information.DoubleToString();
            model.AllRate = last.Returns.ToReal().DoubleToString();
            model.BaseRate = last.BenchmarkPeriodReturn.ToReal().DoubleToString();
            // Excess return is the strategy return minus the benchmark return.
            model.OutRate = (last.AlgorithmPeriodReturn - last.BenchmarkPeriodReturn).ToReal().DoubleToString();
            model.WinRate = last.Alpha.ToReal().DoubleToString();
            model.ProfitRate = last.Beta.ToReal().DoubleToString();
            model.SharpRate = last.Sharpe.ToReal().DoubleToString();
            model.MaxTesting = last.Maxdrawdown.ToReal().DoubleToString();
            return model;
        }

        /// <summary>
        /// 获取回测记录的曲线分析拐点。
        /// </summary>
        /// <param name="result">回测记录。</param>
        /// <param name="scene">指定的相关时间段</param>
        /// <returns></returns>
        public IList<Inflexion> AnalysisInflexion(BackTestResult result, SceneInfo scene, List<BackTestDetails> backtestDetails)
        {
            // Sorting by date makes the neighbour comparisons below run along the time axis. Index
            // values stored on each point are positions in this full sorted list, not in the scene
            // window.
            var list = backtestDetails.OrderBy(c => c.DateTime)?.ToList();
            // At least three records are needed, so a list of two or fewer yields no turning
            // points.
            if (list == null || list.Count <= 2) return new List<Inflexion>();
            List<Inflexion> inflexions = new List<Inflexion>();
            // j counts the points that are not before scene.Start; when it reaches 0, the first
            // point in the window is treated as a starting endpoint.
            int j = -1;
            // scenecount rises from -1 to 0 at the first point whose successor is at or after
            // scene.End, so only that point is treated as the closing endpoint of the window.
            int scenecount = -1;
            for (int i = 0; i < list.Count; i++)
            {
                if ((scene != null) && (list[i].DateTime < scene.Start))
                    continue;
                j++;
                if ((scene != null) && (list[i].DateTime > scene.End))
                {
                    break;
                }
                if (scene != null)
                {
                    if (i < list.Count - 1)
                    {
                        if (list[i + 1].DateTime >= scene.End)
                        {
                            scenecount++;
                        }
                    }
                }
                // The starting point is compared with its successor. A value at least as high,
                // such as 2.0 then 1.5, is Convex; a lower one is Concave. A NaN value matches
                // neither branch and adds no point.
                if ((i == 0 || j == 0) && i < list.Count - 1)
                {
                    Inflexion tempFoldPoints = new Inflexion();
                    tempFoldPoints.Time = list[i].DateTime;
                    tempFoldPoints.Value = list[i].BenchmarkPeriodReturn;
                    tempFoldPoints.Index = i;
                    if (list[i].BenchmarkPeriodReturn >= list[i + 1].BenchmarkPeriodReturn)
                    {
                        tempFoldPoints.UnevenType = UnevenType.Convex;
                        inflexions.Add(tempFoldPoints);
                    }
                    else if (list[i].BenchmarkPeriodReturn < list[i + 1].BenchmarkPeriodReturn)
                    {
                        tempFoldPoints.UnevenType = UnevenType.Concave;
                        inflexions.Add(tempFoldPoints);
                    }
                }
                else if (i == list.Count - 1 || scenecount == 0)
                {
                    Inflexion tempFoldPoints = new Inflexion();
                    tempFoldPoints.Time = list[i].DateTime;
                    tempFoldPoints.Value = list[i].BenchmarkPeriodReturn;
                    tempFoldPoints.Index = i;
                    if (list[i].BenchmarkPeriodReturn >= list[i - 1].BenchmarkPeriodReturn)
                    {
                        tempFoldPoints.UnevenType = UnevenType.Convex;
                        inflexions.Add(tempFoldPoints);
                    }
                    else if (list[i].BenchmarkPeriodReturn < list[i - 1].BenchmarkPeriodReturn)
                    {
                        tempFoldPoints.UnevenType = UnevenType.Concave;
                        inflexions.Add(tempFoldPoints);
                    }
                }
                else
                {
                    // Interior points only: with flat runs, a bottom is marked at its first point
                    // and a top at its last point. For 3,2,2,4, index 1 matches the drop-then-flat
                    // case as Concave, and index 2 matches nothing. For 1,3,3,0, only index 2 is
                    // marked Convex.
                    if (list[i - 1].BenchmarkPeriodReturn > list[i].BenchmarkPeriodReturn &&
                        list[i].BenchmarkPeriodReturn < list[i + 1].BenchmarkPeriodReturn)
                    {
                        Inflexion tempFoldPoints = new Inflexion();
                        tempFoldPoints.Time = list[i].DateTime;
                        tempFoldPoints.Value = list[i].BenchmarkPeriodReturn;
                        tempFoldPoints.Index = i;
                        tempFoldPoints.UnevenType = UnevenType.Concave;
                        inflexions.Add(tempFoldPoints);
                    }
                    else if (list[i - 1].BenchmarkPeriodReturn > list[i].BenchmarkPeriodReturn &&
                        list[i].BenchmarkPeriodReturn == list[i + 1].BenchmarkPeriodReturn)
                    {
                        Inflexion tempFoldPoints = new Inflexion();
                        tempFoldPoints.Time = list[i].DateTime;
                        tempFoldPoints.Value = list[i].BenchmarkPeriodReturn;
                        tempFoldPoints.Index = i;
                        tempFoldPoints.UnevenType = UnevenType.Concave;
                        inflexions.Add(tempFoldPoints);
                    }
                    else if (list[i - 1].BenchmarkPeriodReturn < list[i].BenchmarkPeriodReturn &&
                        list[i].BenchmarkPeriodReturn > list[i + 1].BenchmarkPeriodReturn)
                    {
                        Inflexion tempFoldPoints = new Inflexion();
                        tempFoldPoints.Time = list[i].DateTime;
                        tempFoldPoints.Value = list[i].BenchmarkPeriodReturn;
                        tempFoldPoints.Index = i;
                        tempFoldPoints.UnevenType = UnevenType.Convex;
                        inflexions.Add(tempFoldPoints);
                    }
                    else if (list[i - 1].BenchmarkPeriodReturn == list[i].BenchmarkPeriodReturn &&
                       list[i].BenchmarkPeriodReturn > list[i + 1].BenchmarkPeriodReturn)
                    {
                        Inflexion tempFoldPoints = new Inflexion();
                        tempFoldPoints.Time = list[i].DateTime;
                        tempFoldPoints.Value = list[i].BenchmarkPeriodReturn;
                        tempFoldPoints.Index = i;
                        tempFoldPoints.UnevenType = UnevenType.Convex;
                        inflexions.Add(tempFoldPoints);
                    }
                }
            }
            return inflexions;
        }

        /// <summary>
        /// 对回测记录进行趋势分析。
        /// </summary>
        /// <param name="result">回测记录。</param>
        /// <param name="scene">指定的相关时间段</param>
        /// <returns></returns>
        public IList<Trend> AnalysisTrend(BackTestResult result, SceneInfo scene, List<BackTestDetails> backtestDetails)
        {
            // Turning points come from AnalysisInflexion with the same scene. Fewer than two of
            // them give no trends.
            var list = AnalysisInflexion(result, scene, backtestDetails);
            if (list == null || list.Count <= 1) return new List<Trend>();
            List<Trend> _listtrend = new List<Trend>();
            // The first stored settings record is used, falling back to the cache service default
            // when none exists.
            var sysSettingModel = _context.DataService.Query<SysSettingModel>()?.FirstOrDefault();
            if (sysSettingModel == null)
            {
                sysSettingModel = FactorStockCacheService.DefaultSysSettingModel;
            }
            // The threshold is compared with absolute differences between benchmark return values
            // of turning points.
            double upDownrate = sysSettingModel.UpDownRate;
            Inflexion pretempPoints = new Inflexion();
            pretempPoints = list[0];
            for (int i = 1; i < list.Count; i++)
            {
                // A move larger than the threshold starts or extends a trend. With a threshold of
                // 2, going from 5 to 1 gives Chg = 4 > 0, which is cast to direction 1, a fall.
                if (Math.Abs(pretempPoints.Value - list[i].Value) > upDownrate)
                {
                    Trend tempstand = new Trend();
                    tempstand.Chg = pretempPoints.Value - list[i].Value;
                    tempstand.Direction = (Direction)(tempstand.Chg > 0 ? 1 : 0);
                    tempstand.ContainPointCount = list[i].Index - pretempPoints.Index;
                    // SumPoint is the index span from the first to the last turning point, so it
                    // is the same for every trend.
                    tempstand.SumPoint = list.Last().Index - list.First().Index;
                    // Consecutive large moves in the same direction merge into the last trend: its
                    // End moves forward and the index gaps are added to ContainPointCount.
                    if (_listtrend.Count >= 1 && _listtrend[_listtrend.Count - 1].Direction == tempstand.Direction)
                    {
                        _listtrend[_listtrend.Count - 1].End = list[i];
                        _listtrend[_listtrend.Count - 1].ContainPointCount += tempstand.ContainPointCount;
                    }
                    else
                    {
                        tempstand.Start = pretempPoints.Clone();
                        tempstand.End = list[i].Clone();
                        _listtrend.Add(tempstand);
                    }
                    // The anchor moves only when a move is counted, so several small moves are
                    // measured against the same earlier point until their sum passes the
                    // threshold.
                    pretempPoints = list[i];
                }
                else if (_listtrend.Count > 0)
                {
                    var tstand = _listtrend.Last();
                    if (i == list.Count - 1)
                    {
                        tstand.End = list[i].Clone();
                        tstand.ContainPointCount += (list[i].Index - pretempPoints.Index);
                        pretempPoints = list[i];
                    }
                    else if (tstand.Direction == Direction.Fall)
                    {
                        // A falling trend absorbs a small move only if it goes lower than the
                        // trend's current End. For example, End 3 and a next value of 2.5 extend
                        // the trend, and the anchor moves to that point.
                        if (list[i].Value < tstand.End.Value)
                        {
                            tstand.End = list[i].Clone();
                            tstand.ContainPointCount += (list[i].Index - pretempPoints.Index);
                            pretempPoints = list[i];
                        }
                    }
                    else if (tstand.Direction == Direction.Rise)
                    {
                        // A rising trend absorbs a small move only if it goes higher. With End 6,
                        // a threshold of 2 and a next value of 7, |6 - 7| = 1 is within the
                        // threshold, so End and the anchor move to 7.
                        if (list[i].Value > tstand.End.Value)
                        {
                            tstand.End = list[i].Clone();
                            tstand.ContainPointCount += (list[i].Index - pretempPoints.Index);
                            pretempPoints = list[i];
                        }
                    }
                }
            }
            return _listtrend;
        }
    }
}
