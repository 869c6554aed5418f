/*
 * Two request types, each built from a user passed to the base Request: adding client rights
 * carries a rights string, while querying carries only the user.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 客户权限添加请求
    /// </summary>
    public class ClientRightAddRequest : Request
    {
        public ClientRightAddRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 客户权限
        /// </summary>
        public string ClientRights { get; set; }
    }

    /// <summary>
    /// 客户权限查询请求
    /// </summary>
    public class ClientRightQryRequest : Request
    {
        /// <summary>
        /// No fields are added, so the user is the query's only input.
        /// </summary>
        public ClientRightQryRequest(IUser user) : base(user)
        {
        }
    }
}
