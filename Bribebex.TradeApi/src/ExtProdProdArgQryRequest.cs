using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Queries product parameters in pages: RequestNum caps the rows returned and PositionStr gives
    /// the position to continue from.
    /// </summary>
    public class ExtProdProdArgQryRequest : Request
    {
        /// <summary>
        /// 产品代码
        /// </summary>
        public string ProdtaNo{get;set;}
        /// <summary>
        /// 产品代码类别
        /// </summary>
        public char ProdType{get;set;}
        /// <summary>
        /// 请求数量
        /// </summary>
        public int RequestNum{get;set;}
        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr{get;set;}
        /// <summary>
        /// No AssetProp is set, so this query is not marked as option business.
        /// </summary>
        public ExtProdProdArgQryRequest(IUser user):base(user)
        {
        }
    }
}
