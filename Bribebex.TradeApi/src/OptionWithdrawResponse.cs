/*
 * Withdraw response inheriting TradeMsgType from Response, plus a date and new and old entrust
 * numbers.
 */
namespace Bribebex.TradeApi
{
    public class OptionWithdrawResponse : Response
    {
        public int InitDate { get; set; }

        public string EntrustNo { get; set; }

        public string EntrustNoOld { get; set; }
    }
}
