/*
 * Base for the server's JSON replies. Each response type here inherits error_no and error_info
 * from it, mapped to ErrorNo and ErrorInfo, so callers can read the error fields without knowing
 * the concrete reply type.
 */
using Newtonsoft.Json;

namespace QUABERIX.Engine.BackTesting.BRINOLIA.Server
{
    public class CommonResponse
    {
        private int errorNo;
        private string errorInfo;

        [JsonProperty("error_no")]
        public int ErrorNo
        {
            get
            {
                return this.errorNo;
            }
            set
            {
                this.errorNo = value;
            }
        }

        [JsonProperty("error_info")]
        public string ErrorInfo
        {
            get
            {
                return this.errorInfo;
            }
            set
            {
                this.errorInfo = value;
            }
        }
    }
}
