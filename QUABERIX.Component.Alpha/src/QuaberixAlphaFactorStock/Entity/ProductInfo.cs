/*
 * A plain record of a product's code, name and market code, all strings with no validation.
 */
namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity
{
    public class ProductInfo
    {

        public string ProdCode { get; set; }

        public string Name { get; set; }

        public string MarketCode { get; set; }
    }
}
