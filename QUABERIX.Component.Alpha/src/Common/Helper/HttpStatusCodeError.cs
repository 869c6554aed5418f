/*
 * Maps an HTTP status code to a user-facing error message: BadRequest gets its own message, and
 * every other code shares one generic request-failed message.
 */
namespace QUABERIX.Component.Alpha.Common.Helper
{
    internal static class HttpStatusCodeError
    {
        #region Method
        internal static string GetHttpErrorInfo(System.Net.HttpStatusCode code)
        {
            switch (code)
            {
                case System.Net.HttpStatusCode.BadRequest:
                    {
                        return "服务器连接异常!";
                    }
                default:
                    {
                        return "服务器请求发送失败!";
                    }
            }
        }
        #endregion //Method
    }
}
