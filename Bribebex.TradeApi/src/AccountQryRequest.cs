using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 资金查询请求
    /// </summary>
    public class AccountQryRequest : Request
    {
        /// <summary>
        /// 默认构造函数，需要指定交易用户
        /// </summary>
        /// <param name="user">交易/行情用户</param>
        public AccountQryRequest(IUser user) : base(user)
        {

        }

        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr { get; set; }

        /// <summary>
        /// 请求数量
        /// </summary>
        public int RequestNum { get; set; }

    }
}
