/*
 * User-bound request with a source product (ProdCode, ProdtaNo), a target product (SwitchProdCode,
 * SwitchProdtaNo) and an amount, the same members as SecumSuperTransferRequest.
 */
namespace Bribebex.TradeApi
{
    public class SecumFastSuperTransferRequest : Request
    {
        public SecumFastSuperTransferRequest(IUser user)
          : base(user)
        {
        }
        public string ProdCode { get; set; }
        public string ProdtaNo { get; set; }
        public string SwitchProdtaNo { get; set; }
        public string SwitchProdCode { get; set; }
        /// <summary>
        /// An int, so it cannot hold fractions, unlike the double amounts on the redeem and
        /// subscribe requests.
        /// </summary>
        public int EntrustAmount { get; set; }
    }
}
