/*
 * Holds a single string SerialNo for a Request subtype; it reads and writes the private field
 * directly and is null until set.
 */
namespace Bribebex.TradeApi
{
    using Newtonsoft.Json;
    using Bribebex.Debug;

    public class MarginQuoteAdjustWithdrawRequest : Request
    {
        private string serialNo;

        public MarginQuoteAdjustWithdrawRequest(IUser user) : base(user)
        {
        }

        public string SerialNo
        {
            get => 
                this.serialNo;
            set => 
                this.serialNo = value;
        }
    }
}
