/*
 * Adapts the shared quote adapter in QuaberixContext into lists of ProductInfo that carry code,
 * name and market. GetAllProductList walks every cached market snapshot and flattens each one's
 * product group. GetProductList asks the adapter for the given markets, and GetProInfoByProCode
 * looks up a single cached snapshot. All three copy only code, name and market into new
 * ProductInfo objects.
 */
using TORREBEX.Log;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using System.Collections.Generic;
using System.Linq;
using QUABERIX.Core;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service
{
    public class QuoteService : IQuoteService
    {
        /// <summary>
        /// 获取所有行情合约列表
        /// </summary>
        /// <returns></returns>
        public List<ProductInfo> GetAllProductList()
        {
            var resultInfos = new List<ProductInfo>();

            foreach (var ms in QuaberixContext.QuoteAdapter.CachedData.GetAllMaketSnaps())
            {
                resultInfos.AddRange(ms.ProductGrp.Select(s => new ProductInfo()
                {
                    ProdCode = s.ProdCode,
                    Name = s.Name,
                    MarketCode = s.MarketCode
                }));
            }
            return resultInfos;
        }

        /// <summary>
        /// 获取Aleph行情合约列表
        /// </summary>
        /// <param name="marketList">读取的市场</param>
        /// <returns></returns>
        public List<ProductInfo> GetProductList(List<QuoteCode> marketList)
        {
            var resultInfos = new List<ProductInfo>();
            // A null or empty market list returns an empty list without calling the adapter. A
            // null or empty adapter result also returns an empty list, never null.
            if (marketList == null || marketList.Count <= 0) return resultInfos;
            var getProductList = QuaberixContext.QuoteAdapter.GetProductList(marketList);
            if (getProductList == null || getProductList.Count <= 0) return resultInfos;

            resultInfos.AddRange(getProductList.Select(s => new ProductInfo()
            {
                ProdCode = s.ProdCode,
                Name = s.Name,
                MarketCode = s.MarketCode
            }));
            return resultInfos;
        }

        /// <summary>
        /// 根据合约代码查询合约相关信息
        /// </summary>
        /// <param name="proCode"></param>
        /// <param name="marketCode"></param>
        /// <returns></returns>
        public ProductInfo GetProInfoByProCode(string proCode, string marketCode)
        {
            // Name defaults to the product code, so when no cached snapshot exists for code X in
            // market M, the result is {X, M, name X}. The result is never null.
            var result = new ProductInfo()
            {
                ProdCode = proCode,
                MarketCode = marketCode,
                Name = proCode
            };

            var snap = QuaberixContext.QuoteAdapter.GetSnapshotByCache(proCode, marketCode);
            if (snap != null)
                result.Name = snap.Name;

            return result;
        }
    }
}
