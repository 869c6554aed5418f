using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 融资融券额度详细
    /// </summary>
    public class MarginQuoteCalResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 资金账户
        /// </summary>
        public string FundAccount { get; set; }

        /// <summary>
        /// 总可申请额度
        /// </summary>
        public double TotalMaxQuota { get; set; }

        /// <summary>
        /// 授信系数
        /// </summary>
        public double CoeffiCient { get; set; }

        /// <summary>
        /// 总资产
        /// </summary>
        public double TotalAsset { get; set; }
    }
}
