/*
 * User-bound request naming a product, a double amount and a one-character Exceedflag.
 */
namespace Bribebex.TradeApi
{
    public  class SecumRedeemRequest : Request
    {
        public SecumRedeemRequest(IUser user)
          : base(user)
        {
        }
        public string ProdCode { get; set; }
        public string ProdtaNo { get; set; }
        public double Amount { get; set; }
        /// <summary>
        /// If it is never set, it keeps the char default '\0'.
        /// </summary>
        public char Exceedflag { get; set; }
    }
}
