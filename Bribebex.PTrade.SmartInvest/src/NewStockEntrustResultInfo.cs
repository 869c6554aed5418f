/*
 * Carries a single string, entrust_no, with no other fields or logic.
 */
namespace Bribebex.PTrade.SmartInvest
{
    public class NewStockEntrustResultInfo
    {
        public string entrust_no { get; set; }
    }
}
