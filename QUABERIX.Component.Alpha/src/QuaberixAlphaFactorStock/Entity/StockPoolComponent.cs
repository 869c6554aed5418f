/*
 * One pool member's code and name; each new entry defaults to Amount 50000 and Weight 0.2.
 */
namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity
{
    public class StockPoolComponent : TBase
    {
        public int ID { get; set; }

        public string ProCode { get; set; }

        public string Name { get; set; }

        public int Amount { get; set; } = 50000;

        public double Weight { get; set; } = 0.2;
    }
}
