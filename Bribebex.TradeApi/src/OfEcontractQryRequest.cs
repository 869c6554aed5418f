namespace Bribebex.TradeApi
{
    /// <summary>
    /// Query request for a fund e-contract, keyed by fund code and fund company code. ProdType is a
    /// char, so an unset value is '\0'.
    /// </summary>
    public class OfEcontractQryRequest : Request
    {
        public OfEcontractQryRequest(IUser user) : base(user) { }


        /// <summary>
        /// 基金代码
        /// </summary>
        public string FundCode { get; set; }
        /// <summary>
        /// 基金公司代码
        /// </summary>
        public string FundCompany { get; set; }
        /// <summary>
        /// 基金类型
        /// </summary>
        public char ProdType { get; set; }


    }
}
