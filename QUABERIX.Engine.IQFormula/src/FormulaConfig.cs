/*
 * Bundles a formula with a type string, a string calendar and open, high, low, close, avg, last
 * and volume arrays, forming the object IQFormulaEngine.Calculate hands to the Python module.
 */
namespace QUABERIX.Engine.IQFormula
{
    public class FormulaConfig
    {
        public Formula formula { get; set; }
        public string type { get; set; }
        public string[] calendar { get; set; }
        public double[] open { get; set; }
        public double[] high { get; set; }
        public double[] low { get; set; }
        public double[] close { get; set; }
        public double[] avg { get; set; }
        public double[] last { get; set; }
        public double[] volume { get; set; }
    }
}
