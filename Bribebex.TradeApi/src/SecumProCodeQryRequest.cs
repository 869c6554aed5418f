/*
 * User-bound request with a product code and ProdtaNo, a request count, a position string and an
 * EnProdcodeKind string, each null or zero until set.
 */
namespace Bribebex.TradeApi
{
    public class SecumProCodeQryRequest : Request
    {
        public SecumProCodeQryRequest(IUser user)
          : base(user)
        {
        }

        public string ProdCode { get; set; }

        public string ProdtaNo { get; set; }

        public int RequestNum { get; set; }

        public string PositionStr { get; set; }

        public string EnProdcodeKind { get; set; }
    }
}
