/*
 * Adds no fields to FutuRequest and passes null to its constructor.
 */
namespace Bribebex.TradeApi
{
    public class FutuGetSessionRequest : FutuRequest
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public FutuGetSessionRequest()
            : base(null)
        {
        }
    }
}
