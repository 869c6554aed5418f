/*
 * Extends Response with an error number and error text, each in its own private field read and
 * written directly with no checks, so an unset ErrorNo reads 0 and an unset ErrorInof reads null.
 */
namespace Bribebex.TradeApi
{
    public class SecuTransferResponse : Response
    {
        private int _ErrorNo;
        private string _ErrorInfo;

        public int ErrorNo
        {
            get
            {
                return this._ErrorNo;
            }
            set
            {
                this._ErrorNo = value;
            }
        }

        public string ErrorInof
        {
            get
            {
                return this._ErrorInfo;
            }
            set
            {
                this._ErrorInfo = value;
            }
        }
    }
}
