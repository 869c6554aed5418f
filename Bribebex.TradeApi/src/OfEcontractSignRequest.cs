/*
 * Carries fund and company codes with suitability and product-type flags for a signing call; only
 * the user goes to the base Request.
 */
namespace Bribebex.TradeApi
{
    public class OfEcontractSignRequest : Request
    {
        public OfEcontractSignRequest(IUser user) : base(user) { }


        /// <summary>
        /// 基金代码
        /// </summary>
        public string FundCode { get; set; }
        /// <summary>
        /// 公司代码
        /// </summary>
        public string FundCompany { get; set; }
        /// <summary>
        /// 合适性标志
        /// </summary>
        public char SubRiskFlag { get; set; }


        public char ProdType { get; set; }
    }
}
