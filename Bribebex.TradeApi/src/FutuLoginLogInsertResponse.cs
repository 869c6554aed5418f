/*
 * Response that adds one field, the last-login information string, kept in a private backing field
 * behind a plain getter and setter.
 */
namespace Bribebex.TradeApi
{
    public class FutuLoginLogInsertResponse : Response
    {
        /// <summary>
        /// 最后一次登录信息
        /// </summary>
        private string _lastLoginInfo;

        /// <summary>
        /// 最后一次登录信息
        /// </summary>
        public string LastLoginInfo
        {
            get { return _lastLoginInfo; }
            set { _lastLoginInfo = value; }
        }
    }
}
