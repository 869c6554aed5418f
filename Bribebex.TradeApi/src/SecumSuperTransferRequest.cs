/*
 * Has the same members as SecumFastSuperTransferRequest: source ProdCode and ProdtaNo, target
 * SwitchProdCode and SwitchProdtaNo, and an int EntrustAmount, all for the given user.
 */
namespace Bribebex.TradeApi
{
    public  class SecumSuperTransferRequest : Request
    {
        public SecumSuperTransferRequest(IUser user)
          : base(user)
        {
        }
        public string ProdCode { get; set; }
        public string ProdtaNo { get; set; }
        public string SwitchProdtaNo { get; set; }
        public string SwitchProdCode { get; set; }
        public int EntrustAmount { get; set; }
    }
}
