/*
 * Carries a call's error number and text; HasError compares ErrorNo with S_OK, so a reply built
 * without an error reads as success.
 */
namespace Bribebex.TradeApi
{
    public partial class Reply
    {
        public const int S_OK = 0;

        public const int S_ERROR = -1;

        public static Reply Success = new Reply();

        public Reply()
        {
        }

        public Reply(int errorNo, string errorInfo)
        {
            this.ErrorNo = errorNo;
            this.ErrorInfo = errorInfo;
        }

        public bool HasError
        {
            get
            {
                return ErrorNo != S_OK;
            }
        }
        public int ErrorNo { get; private set; }

        public string ErrorInfo { get; private set; }

        /// <summary>
        /// Without a code, the error number becomes S_ERROR (-1), which HasError treats as a
        /// failure.
        /// </summary>
        public void SetError(string errorInfo)
        {
            this.ErrorNo = S_ERROR;
            this.ErrorInfo = errorInfo;
        }

        public void SetError(int errorNo, string errorInfo)
        {
            this.ErrorNo = errorNo;
            this.ErrorInfo = errorInfo;
        }

    }
}
