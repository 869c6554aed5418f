/*
 * Login reply read from the camelCase keys errorInfo, returnCode and errorNo, unlike the
 * snake_case error fields of CommonResponse, which it does not extend.
 */
namespace QUABERIX.Engine.BackTesting.SELDERIA.Server
{
    public class LoginResponse
    {
        [Newtonsoft.Json.JsonPropertyAttribute("errorInfo")]
        public string ErrorInfo { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("returnCode")]
        public int ReturnCode { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("errorNo")]
        public int ErrorNo { get; set; }
    }
}
