using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 意向客户资产查询
    /// </summary>
    public class AmAssetQryRequest : Request
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public AmAssetQryRequest(IUser user)
            : base(user)
        {
        }
    }
}
