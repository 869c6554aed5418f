/*
 * User-bound request naming a product by ProdCode and ProdtaNo, with a double EntrustBalance.
 */
namespace Bribebex.TradeApi
{
    public class SecumSubcribeRequest : Request
    {
        public SecumSubcribeRequest(IUser user)
          : base(user)
        {
        }

        public string ProdCode { get; set; }
        public string ProdtaNo { get; set; }
        public double EntrustBalance { get; set; }
    }
}
