/*
 * A plain TBase record that pairs an integer pool id with its name.
 */
namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity
{
    public class StockPool : TBase
    {
        public int ID { get; set; }

        public string Name { get; set; }
    }
}
