namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询证券交易协议查询回应
    /// </summary>
    public class ExteilgOfAgreementQryResponse:Bribebex.WPF.Core.BindableBase, IResponse
    {
        /// <summary>
        /// 协议编号
        /// </summary>
        public string AgreementId { get; set; }

        /// <summary>
        /// 协议模板编号
        /// </summary>
        public string AgreeModelNo { get; set; }

        /// <summary>
        /// 账户类型
        /// </summary>
        public string AcctExchType { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        public string OfAgreeType { get; set; }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 协议签署状态
        /// </summary>
        public char SignStatus { get; set; }
        public string ErrorInfo { get; set; }
        public int ErrorNo { get; set; }
        public int SignAgreementCode { get; set; }
    }
}
