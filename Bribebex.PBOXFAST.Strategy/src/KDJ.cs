/*
 * Computes the KDJ indicator by handing N, M1, M2 and the close, high and low series of all bars
 * of Period to the formula engine. The engine's result is returned unchanged.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using QUABERIX.Common.Models;

namespace Bribebex.PBOXFAST.Strategy
{
    public class KDJ : FormulaIndex
    {
        public KLinePeriod Period { get; set; }

        public int N { get; set; }

        public int M1 { get; set; }

        public int M2 { get; set; }


        /// <summary>
        /// These defaults are 9, 3 and 3. The base constructor runs this, so callers can overwrite
        /// them afterwards.
        /// </summary>
        protected override void InitParameters()
        {
            N = 9;
            M1 = 3;
            M2 = 3;
        }

        public override object ProvideValue()
        {
            var sw = new Stopwatch();
            sw.Start();
            // The keys n, m1, m2, close, high and low are the names under which the engine
            // receives these inputs.
            var paraDic = new Dictionary<string, double>();
            paraDic.Add("n", N);
            paraDic.Add("m1", M1);
            paraDic.Add("m2", M2);
            var o = GetAllKLines(Period);
            var valuesDic = new Dictionary<string, double[]>();
            valuesDic.Add("close", o.Select(l => (double)l.ClosePrice).ToArray());
            valuesDic.Add("high", o.Select(l => (double)l.HighPrice).ToArray());
            valuesDic.Add("low", o.Select(l => (double)l.LowPrice).ToArray());
            var x= this.Engine.CalcFormula("KDJ", paraDic, valuesDic);
            sw.Stop();
            return x;
        }
    }
}
