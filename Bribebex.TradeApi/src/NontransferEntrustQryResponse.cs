/*
 * Extends the entrust query reply with a transfer type and the stock accounts on the in and out
 * sides, storing each through the GetValue and SetValue it inherits.
 */
namespace Bribebex.TradeApi
{
    public class NontransferEntrustQryResponse: EntrustQryResponse
    {
        public int TransferType
        {
            get { return GetValue<int>(() => TransferType); }
            set { SetValue(() => TransferType, value); }
        }
        public string StockAccountIn
        {
            get { return GetValue<string>(() => StockAccountIn); }
            set { SetValue(() => StockAccountIn, value); }
        }
        public string StockAccountOut
        {
            get { return GetValue<string>(() => StockAccountOut); }
            set { SetValue(() => StockAccountOut, value); }
        }
    }
}
