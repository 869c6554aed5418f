using System;
using System.Collections.Generic;
using System.Linq;
using SELLAFEN.CalculateManager;
using Xunit;

namespace PTrade.Tests.Analysis
{
    // Option pricing, implied volatility, Greeks and realized volatility of SELLAFEN.CalculateManager.
    public class CalculateManagerTests
    {
        private static IOptionCalc Calculator(PricingModel model)
        {
            var calc = GetOptionCalc.GetOptionItemCalc();
            calc.SetPricingModel(GetOptionCalc.GetOptionPricoing(model));
            return calc;
        }

        [Theory]
        [InlineData(PricingModel.BSM, OptionType.CALL, 105, 0.25)]
        [InlineData(PricingModel.BAW, OptionType.PUT, 105, 0.25)]
        // A deep call at about 11.46: above S - K*exp(-rt) = 11.34, below the undiscounted S*exp(rt) - K = 11.51.
        [InlineData(PricingModel.BSM, OptionType.CALL, 90, 0.1)]
        public void ImpliedVolatilityRecoversTheSigmaThatPricedTheOption(PricingModel model, OptionType type, double strike, double sigma)
        {
            var calc = Calculator(model);
            double price = calc.GetTheroeticalPrice(100, strike, 0.03, 0, sigma, 0.5, type);

            double iv = calc.GetIV(price, 100, strike, 0.03, 0, 0.5, type, 1e-7);

            Assert.Equal(ErrorType.NO_ERR, calc.Error);
            Assert.True(price > 0);
            Assert.Equal(sigma, iv, 3);
        }

        [Fact]
        public void AmericanPutAtZeroInterestIsWorthAtLeastTheEuropeanPut()
        {
            double american = Calculator(PricingModel.BAW).GetTheroeticalPrice(100, 105, 0, 0, 0.25, 0.5, OptionType.PUT);
            double european = Calculator(PricingModel.BSM).GetTheroeticalPrice(100, 105, 0, 0, 0.25, 0.5, OptionType.PUT);

            Assert.True(american >= european, american + " < " + european);
            Assert.Equal(european, american, 1);
        }

        [Fact]
        public void BadInputIsRefusedWithItsErrorType()
        {
            var calc = Calculator(PricingModel.BSM);

            Assert.True(double.IsNaN(calc.GetIV(5, 100, 100, 0.03, 0, 0, OptionType.CALL, 1e-6)));
            Assert.Equal(ErrorType.INVALID_MATURITY_TIME, calc.Error);
            // A call quoted below its intrinsic value has no volatility.
            Assert.True(double.IsNaN(calc.GetIV(5, 120, 100, 0.03, 0, 0.5, OptionType.CALL, 1e-6)));
            Assert.Equal(ErrorType.INVALID_OPTION_PRICE, calc.Error);
            Assert.Equal(0, calc.GetTheroeticalPrice(-1, 100, 0.03, 0, 0.2, 0.5, OptionType.CALL));
            Assert.Equal(ErrorType.INVALID_OPTION_INFO, calc.Error);
            Assert.Equal(-1, calc.UpdateGreeks(100, 100, 0.03, 0, 0.2, -1, OptionType.PUT));
            Assert.Equal(ErrorType.INVALID_MATURITY_TIME, calc.Error);
        }

        [Fact]
        public void GreeksAgreeWithThePricingModel()
        {
            var calc = Calculator(PricingModel.BSM);
            double h = 1e-3;
            Func<double, double, double> price = (s, sigma) => calc.GetTheroeticalPrice(s, 95, 0.02, 0, sigma, 0.75, OptionType.PUT);
            double deltaByPrice = (price(100 + h, 0.3) - price(100 - h, 0.3)) / (2 * h);
            double vegaByPrice = (price(100, 0.3 + h) - price(100, 0.3 - h)) / (2 * h);

            Assert.Equal(0, calc.UpdateGreeks(100, 95, 0.02, 0, 0.3, 0.75, OptionType.PUT));
            Assert.Equal(deltaByPrice, calc.Delta, 3);
            Assert.Equal(vegaByPrice, calc.Vega, 2);
            Assert.True(calc.Gamma > 0);
        }

        [Fact]
        public void CloseToCloseVolatilityIsTheAnnualisedDeviationOfLogReturns()
        {
            var close = new List<double> { 100, 102, 101, 104, 103, 107 };
            var returns = close.Skip(1).Select((c, i) => Math.Log(c / close[i])).ToList();
            Func<List<double>, double> deviation = r => Math.Sqrt(r.Sum(x => (x - r.Average()) * (x - r.Average())) / (r.Count - 1));

            var vols = RealizedVolCalculator.GetLowFreqHisVol(close, close, close, close, 3, LFHVEstimator.CC, 252);

            Assert.Equal(3, vols.Count);
            for (int i = 0; i < vols.Count; i++)
                Assert.Equal(deviation(returns.GetRange(i, 3)) * Math.Sqrt(252), vols[i], 10);
            // A window longer than the series gives no values.
            Assert.Empty(RealizedVolCalculator.GetLowFreqHisVol(close, close, close, close, 10));
        }

        [Fact]
        public void EachNewPriceAddsTheRollingWindowVolatility()
        {
            var close = new List<double> { 100, 102, 101, 104, 103 };
            var calc = new RealizedVolCalculator(close, new List<int> { 3 });

            var vols = calc.GetVols(107);
            calc.GetVols(106);

            close.AddRange(new double[] { 107, 106 });
            var expected = RealizedVolCalculator.GetLowFreqHisVol(close, close, close, close, 3);
            Assert.Equal(expected.Count, vols[0].Count);
            for (int i = 0; i < expected.Count; i++)
                Assert.Equal(expected[i], vols[0][i], 10);
        }

        [Fact]
        public void YangZhangVolatilityUsesSampleVariances()
        {
            var open = new List<double> { 100, 101, 103, 102, 105, 104 };
            var close = new List<double> { 101, 102, 102, 104, 104, 106 };
            var high = new List<double> { 102, 104, 104, 105, 106, 107 };
            var low = new List<double> { 99, 100, 101, 101, 103, 103 };
            int n = 3;
            Func<List<double>, double> variance = x => x.Sum(v => (v - x.Average()) * (v - x.Average())) / (x.Count - 1);
            double k = 0.34 / (1.34 + (n + 1.0) / (n - 1));

            var vols = RealizedVolCalculator.GetLowFreqHisVol(open, close, high, low, n, LFHVEstimator.YANG_ZHANG, 252);

            Assert.Equal(open.Count - n, vols.Count);
            for (int j = 0; j < vols.Count; j++)
            {
                var bars = Enumerable.Range(j + 1, n).ToList();
                double overnight = variance(bars.Select(i => Math.Log(open[i] / close[i - 1])).ToList());
                double openClose = variance(bars.Select(i => Math.Log(close[i] / open[i])).ToList());
                double rogersSatchell = bars.Average(i => Math.Log(high[i] / close[i]) * Math.Log(high[i] / open[i]) + Math.Log(low[i] / close[i]) * Math.Log(low[i] / open[i]));
                Assert.Equal(Math.Sqrt((overnight + k * openClose + (1 - k) * rogersSatchell) * 252), vols[j], 10);
            }
        }
    }
}
