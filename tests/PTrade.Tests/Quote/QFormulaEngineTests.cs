using System.Collections.Generic;
using QUABERIX.Engine.QFormula;
using Xunit;

namespace PTrade.Tests.Quote
{
    public class QFormulaEngineTests
    {
        private static Dictionary<string, double[]> Closes(params double[] closes)
        {
            return new Dictionary<string, double[]> { { "close", closes } };
        }

        [Fact]
        public void LoadedFormulaUsesDefaultAndGivenParams()
        {
            var engine = new QFormulaEngine();
            engine.LoadFormulas("[UPMA]\n@param N=3\nM:MA(C,N);UP:C>M;TMP:=REF(C,1);\n");

            var byDefault = engine.CalcFormula("UPMA", null, Closes(1, 2, 3, 4, 1));
            Assert.Equal(new[] { "M", "UP" }, byDefault.Keys);
            Assert.True(double.IsNaN(byDefault["M"][1]));
            Assert.Equal(new[] { 2d, 3d, 8d / 3 }, new[] { byDefault["M"][2], byDefault["M"][3], byDefault["M"][4] });
            Assert.Equal(new[] { 1d, 1d, 0d }, new[] { byDefault["UP"][2], byDefault["UP"][3], byDefault["UP"][4] });

            var given = engine.CalcFormula("UPMA", new Dictionary<string, double> { { "n", 2 } }, Closes(1, 2, 3));
            Assert.Equal(1.5, given["M"][1]);
            Assert.Equal(QuoteDataType.Close, engine.GetDataTypeByName("UPMA"));
            Assert.Equal(3, engine.GetParamByName("UPMA")["N"]);
        }

        [Fact]
        public void KdjAndMacdRunOnTheSeriesTheCallerGives()
        {
            var engine = new QFormulaEngine();
            var data = new Dictionary<string, double[]>
            {
                { "CLOSE", new double[] { 10, 11, 12, 11, 13 } },
                { "HIGH", new double[] { 10, 12, 12, 12, 13 } },
                { "LOW", new double[] { 9, 10, 11, 10, 11 } }
            };
            var kdj = engine.CalcFormula("KDJ", new Dictionary<string, double> { { "n", 2 }, { "m1", 3 }, { "m2", 3 } }, data);

            // RSV at bar 1 = (11-9)/(12-9)*100; K and D start from it, J = 3K - 2D.
            Assert.Equal(200d / 3, kdj["K"][1], 6);
            Assert.Equal(kdj["K"][1], kdj["D"][1], 6);
            Assert.Equal(3 * kdj["K"][4] - 2 * kdj["D"][4], kdj["J"][4], 6);
            Assert.Equal(QuoteDataType.Close | QuoteDataType.High | QuoteDataType.Low, engine.GetDataTypeByName("KDJ"));

            var macd = engine.CalcFormula("MACD", new Dictionary<string, double> { { "SHORT", 1 }, { "LONG", 3 }, { "MID", 1 } }, Closes(1, 2, 3));
            // EMA(C,1) is C; EMA(C,3) is 1, 1.5, 2.25.
            Assert.Equal(new[] { 0d, 0.5, 0.75 }, macd["DIF"]);
            Assert.Equal(new[] { 0d, 0d, 0d }, macd["MACD"]);
        }

        [Fact]
        public void CrossIfAndUnknownNames()
        {
            var engine = new QFormulaEngine();
            var data = new Dictionary<string, double[]> { { "A", new double[] { 1, 3, 1 } }, { "B", new double[] { 2, 2, 2 } } };
            var result = engine.Evaluate("X:CROSS(A,B);Y:IF(A>B AND A<>1,A*2,-B);", null, data);
            Assert.Equal(new[] { 0d, 1d, 0d }, result["X"]);
            Assert.Equal(new[] { -2d, 6d, -2d }, result["Y"]);

            Assert.Null(engine.CalcFormula("NOT_LOADED", null, data));
            engine.LoadFormulas("[BAD]\nX:NOSUCH(C);\n");
            Assert.Null(engine.CalcFormula("BAD", null, Closes(1)));
            Assert.Empty(engine.GetParamByName("NOT_LOADED"));
            Assert.Contains(engine.GetFormulaFunctionRoot().FunctionTypes, t => t.Functions.Exists(f => f.Item.Name == "CROSS"));
        }
    }
}
