/*
 * Four empty response types for income-bond entrusts, put-backs and their withdrawals; each adds
 * no members and takes every field from its EntrustResponse or WithdrawResponse base.
 */
using Newtonsoft.Json;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public class IncomeBondEntrustResponse : EntrustResponse
    {
        public IncomeBondEntrustResponse()
        {
        }
    }
    public class IncomeBondPutBackEntrustResponse : EntrustResponse
    {
        public IncomeBondPutBackEntrustResponse()
        {
        }
    }
    /// <summary>
    /// Put-back withdrawals derive from WithdrawResponse, not from the put-back entrust type.
    /// </summary>
    public class IncomeBondPutBackWithdrawResponse : WithdrawResponse
    {
        public IncomeBondPutBackWithdrawResponse()
        {
        }
    }
    public class IncomeBondWithdrawResponse : WithdrawResponse
    {
        public IncomeBondWithdrawResponse()
        {
        }
    }
}
