using System.Collections.Generic;
using QUABERIX.Common.Models;
using QUABERIX.QuoteDataProcess;
using Xunit;

namespace PTrade.Tests.Analysis
{
    // Option calculation and CPR grouping of QUABERIX.QuoteDataProcess.
    public class QuoteDataProcessTests
    {
        [Fact]
        public void ImpliedVolatilityRecoversTheSigmaOfTheDefaultAmericanPricing()
        {
            var calc = GetOptionCalc.GetOptionItemCalc();
            calc.SetPricingModel(GetOptionCalc.GetOptionPricoing(PricingModel.BAW));
            double price = calc.GetTheroeticalPrice(3.0, 3.1, 0.05, 0, 0.22, 0.25, OptionType.PUT);

            double iv = calc.GetIV(price, 3.0, 3.1, 0.05, 0, 0.25, OptionType.PUT, 1e-8);

            Assert.Equal(ErrorType.NO_ERR, calc.Error);
            Assert.Equal(0.22, iv, 3);
            Assert.True(double.IsNaN(calc.GetIV(price, 3.0, 3.1, 0.05, 0, -0.1, OptionType.PUT, 1e-8)));
            Assert.Equal(ErrorType.INVALID_MATURITY_TIME, calc.Error);
        }

        [Fact]
        public void BisectionReturnsTheSigmaWhosePriceIsWithinTolerance()
        {
            var bs = new BSPricingModel();
            double price = bs.CalcOptionPrice(3.0, 3.0, 0.03, 0, 0.3125, 0.5, OptionType.CALL, 1e-4) + 0.5e-4;

            Assert.Equal(0.3125, new SimpleBisectionIVEstimator().CalcIV(bs, price, 3.0, 3.0, 0.03, 0, 0.5, OptionType.CALL, 1e-4), 6);
        }

        [Fact]
        public void EarliestExpiriesOfABreedAreTheMainAndSecondaryMonths()
        {
            var underlying = new QuoteSnapshot { ProdCode = "510050", Mic = "XSHG" };
            var products = new List<QuoteSnapshot>
            {
                new QuoteSnapshot { ProdCode = "10000003", Underlying = "510050", ExpireDate = 20240925 },
                new QuoteSnapshot { ProdCode = "10000001", Underlying = "510050", ExpireDate = 20240626 },
                new QuoteSnapshot { ProdCode = "10000002", Underlying = "510050", ExpireDate = 20240724 },
            };
            var cpr = new CPRManage();

            cpr.InitBasicData(products, new List<QuoteSnapshot> { underlying });

            Assert.Equal(new[] { 20240626, 20240724, 20240925 }, cpr.CPRModels.ConvertAll(m => m.ExpireDate));
            Assert.Equal(CPRModel.MonthLevelType.MainMonth, cpr.CPRModels[0].MonthLevel);
            Assert.Equal(CPRModel.MonthLevelType.SecondaryMonth, cpr.CPRModels[1].MonthLevel);
            Assert.Equal(CPRModel.MonthLevelType.Other, cpr.CPRModels[2].MonthLevel);
            Assert.Equal("510050", cpr.CPRModels[0].BreedCode);
        }
    }
}
