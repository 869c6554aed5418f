using QUABERIX.Common.Models;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service
{
    /// <summary>
    /// Looks up products by product code together with market code, since a code alone may repeat
    /// across markets. GetProductList is limited to the given markets, while GetAllProductList
    /// takes no filter.
    /// </summary>
    public interface IQuoteService
    {
        /// <summary>
        /// 根据产品代码与市场代码，查找产品
        /// </summary>
        /// <param name="proCode"></param>
        /// <param name="marketCode"></param>
        /// <returns></returns>
        ProductInfo GetProInfoByProCode(string proCode, string marketCode);

        /// <summary>
        /// 获取产品列表
        /// </summary>
        /// <returns></returns>
        List<ProductInfo> GetProductList(List<QuoteCode> marketList);

        /// <summary>
        /// 获取所有产品列表
        /// </summary>
        /// <returns></returns>
        List<ProductInfo> GetAllProductList();
    }
}
