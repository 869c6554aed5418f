/*
 * Message built on MessageBase that carries an error number and text, plus the related function
 * number and request id.
 */
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Basket.Models
{
    public class ErrorMessage : MessageBase
    {
        public int ErrorNo { get; set; }

        public string ErrorInfo { get; set; }

        public int FunctionNo { get; set; }

        public int RequestId { get; set; }

    }
}
