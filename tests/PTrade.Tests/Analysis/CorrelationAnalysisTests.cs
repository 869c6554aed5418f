using System.Collections.Generic;
using System.Linq;
using SELLAFEN.CorrelationAnalysis;
using Xunit;

namespace PTrade.Tests.Analysis
{
    // Correlation and cointegration (augmented Dickey-Fuller on the regression residuals) of SELLAFEN.CorrelationAnalysis.
    public class CorrelationAnalysisTests
    {
        // Noise in [-0.5, 0.5) from a fixed linear congruential sequence, so the series are the same on every run.
        private static decimal[] Noise(int n, uint seed)
        {
            var e = new decimal[n];
            for (int i = 0; i < n; i++)
            {
                seed = seed * 1664525u + 1013904223u;
                e[i] = (decimal)(seed / 4294967296.0 - 0.5);
            }
            return e;
        }

        private static decimal[] Walk(decimal[] steps)
        {
            var walk = new decimal[steps.Length];
            walk[0] = 100;
            for (int i = 1; i < steps.Length; i++) walk[i] = walk[i - 1] + steps[i];
            return walk;
        }

        [Fact]
        public void CorrelationOfPortfolioSeriesFillsTheUpperTriangle()
        {
            var a = Walk(Noise(60, 1));
            var values = new Dictionary<string, decimal[]>
            {
                { "A", a },
                { "B", a.Select(x => 2 * x + 3).ToArray() },
                { "C", a.Select(x => -x).ToArray() },
                { "D", a.Take(59).ToArray() },
            };

            var correlation = new CorrelationHelper().CalcGroupCorrelationCoefficient(values);

            Assert.Equal(new decimal?[] { 1, 1, -1, 0 }, correlation["A"]);
            Assert.Equal(new decimal?[] { null, 1, -1, 0 }, correlation["B"]);
            // Series of different lengths are refused with a correlation of zero.
            Assert.Equal(0, correlation["C"][3]);
            Assert.Empty(new CorrelationHelper().CalcGroupCorrelationCoefficient(new Dictionary<string, decimal[]>()));
        }

        [Fact]
        public void CointegrationConfidenceIsLowOnlyForAPairSharingOneTrend()
        {
            var x = Walk(Noise(250, 7));
            var shared = x.Zip(Noise(250, 99), (v, e) => 2 * v + 5 + e).ToArray();
            var independent = Walk(Noise(250, 12345));
            var values = new Dictionary<string, decimal[]> { { "X", x }, { "Y", shared }, { "Z", independent } };

            var result = new CorrelationHelper().CalcGroupIsCointegrated(values, 1);

            // Row X: no entry for itself, then the ADF confidence level against Y and against Z.
            Assert.Equal(new[] { null, "0.01", result.Item1["X"][2] }, result.Item1["X"]);
            Assert.True(decimal.Parse(result.Item1["X"][2]) > 0.10m);
            Assert.Equal(250, result.Item2["X"][0].Count);
            // Unequal lengths are refused: zero statistics and no residuals.
            var uneven = new CorrelationHelper().CalcGroupIsCointegrated(new Dictionary<string, decimal[]> { { "X", x }, { "W", x.Take(100).ToArray() } }, 1);
            Assert.Equal("0", uneven.Item1["X"][1]);
            Assert.Empty(uneven.Item2["X"][0]);
        }

        [Fact]
        public void TrackingStatisticsReportTheSampleVarianceAndDeviation()
        {
            var tracking = new Dictionary<string, Dictionary<System.DateTime, decimal>>
            {
                { "A", Enumerable.Range(1, 5).ToDictionary(d => new System.DateTime(2024, 1, d), d => (decimal)d) },
            };

            var model = new CorrelationHelper().CalcTrackingStatisticsValues(tracking).Single();

            Assert.Equal(2.5, (double)model.TotalVariance, 6);
            Assert.Equal(System.Math.Sqrt(2.5), (double)model.TotalStandardDeviation, 6);
        }
    }
}
