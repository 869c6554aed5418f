using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace PTrade.Tests.Alpha
{
    /// <summary>The evaluation over a back-test curve that the test makes.</summary>
    public class CalculateServiceTests
    {
        private static readonly BackTestResult Result = new BackTestResult
        {
            Key = "K1",
            BackTestParameter = new BackTestParameter { ModelName = "模型", StockPoolName = "沪深300" },
        };

        private static readonly DateTime Day0 = new DateTime(2021, 1, 4);

        private static List<BackTestDetails> Series(params double[] benchmark)
        {
            return benchmark.Select((v, i) => new BackTestDetails { DateTime = Day0.AddDays(i), BenchmarkPeriodReturn = v }).ToList();
        }

        [Fact]
        public void TurningPointsAreFoundOnTheBenchmarkCurve()
        {
            var points = new CalculateService(null).AnalysisInflexion(Result, null, Series(0, 10, 20, 30, 25, 15, 5, 20, 40));

            Assert.Equal("0,3,6,8", string.Join(",", points.Select(p => p.Index)));
            Assert.Equal("Concave,Convex,Concave,Convex", string.Join(",", points.Select(p => p.UnevenType)));
            Assert.Equal(Day0.AddDays(3), points[1].Time);
        }

        [Fact]
        public void ASceneLimitsTheCurveAndShortCurvesGiveNoPoints()
        {
            var scene = new SceneInfo { Start = Day0.AddDays(2), End = Day0.AddDays(6) };
            var points = new CalculateService(null).AnalysisInflexion(Result, scene, Series(0, 10, 20, 30, 25, 15, 5, 20, 40));

            Assert.Equal("2,3,5,6", string.Join(",", points.Select(p => p.Index)));
            Assert.Empty(new CalculateService(null).AnalysisInflexion(Result, null, Series(1, 2)));
        }

        [Fact]
        public void SceneEvaluationCompoundsTheReturnToAYear()
        {
            // Period 2 counts 12 rows a year: 20 % over 6 rows is 1.2^2 - 1 = 44 % a year.
            var details = Series(1, 2, 3, 4, 5, 6);
            var last = details.Last();
            last.AlgorithmPeriodReturn = 20;
            last.Sharpe = double.NaN;
            var service = new CalculateService(null);
            var model = service.GetSceneEvaluationModel(Result, 2, details);

            Assert.Equal("44.00", model.YearRate);
            Assert.Equal("3.67", model.MonthRate);
            Assert.Equal("0.00", model.SharpRate);
            Assert.Equal("沪深300", model.StockPool);
            Assert.Equal("0.00", service.GetSceneEvaluationModel(Result, 2, new List<BackTestDetails>()).YearRate);
        }

        [Fact]
        public void ExcessReturnOverAFlatBenchmarkIsTheWholeStrategyReturn()
        {
            var details = Series(0, 0);
            details.Last().AlgorithmPeriodReturn = 5;

            Assert.Equal("5.00", new CalculateService(null).GetSceneEvaluationModel(Result, 2, details).OutRate);
        }
    }
}
