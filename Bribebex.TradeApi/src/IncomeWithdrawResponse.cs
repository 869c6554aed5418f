/*
 * Holds one entrust number in a plain field and implements IWithdrawResponse and IResponse without
 * deriving from BindableBase.
 */
namespace Bribebex.TradeApi
{
    public class IncomeWithdrawResponse : IWithdrawResponse, IResponse
    {
        private string entrustNo;

        public string EntrustNo
        {
            get { return entrustNo; }
            set { entrustNo = value; }
        }

    }
}
