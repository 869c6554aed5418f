/*
 * Response holding only the transfer's serial number, in a plain auto-property.
 */
using Bribebex.WPF.Core;
namespace Bribebex.TradeApi
{
    public class CapitalTransferResponse : IResponse
    {
        public string SerialNo { get; set; }
    }
}
