/*
 * Plain withdrawal result carrying an entrust number string and an integer serial number, exposed
 * through IWithdrawResponse and IResponse.
 */
using Newtonsoft.Json;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class ExtfinWithdrawResponse : IWithdrawResponse, IResponse
    {
        public string EntrustNo
        {
            get; set;
        }
        public int SerialNo
        {
            get; set;
        }
    }
}
