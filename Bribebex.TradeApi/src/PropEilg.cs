using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 理财约定书约定查询请求
    /// </summary> 
    public class ExteilgOfAgreementQryRequest : Request
    {
        /// <summary>
        /// 构造函数
        /// </summary> 
        /// <param name="user">用户账号</param>
        public ExteilgOfAgreementQryRequest(IUser user)
            : base(user)
        {
        }

        /// <summary>
        /// 约定模板编号
        /// </summary>
        public string AgreeModelNo { get; set; }

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string AcctExchType { get; set; }

        /// <summary>
        /// 理财协议类型
        /// </summary>
        public string OfAgreeType { get; set; }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }
        public string FileSignFlag { get; set; }
    }

    /// <summary>
    /// 理财约定书约定签署请求
    /// </summary> 
    public class ExteilgOfAgreementSignRequest : Request
    {
        /// <summary>
        /// 构造函数
        /// </summary> 
        /// <param name="user">用户账号</param>
        public ExteilgOfAgreementSignRequest(IUser user)
            : base(user)
        {
        }

        /// <summary>
        /// 约定模板编号
        /// </summary>
        public string AgreeModelNo { get; set; }

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string AcctExchType { get; set; }

        /// <summary>
        /// 理财协议类型
        /// </summary>
        public string OfAgreeType { get; set; }

        /// <summary>
        /// 签署日期
        /// </summary>
        public int SignDate { get; set; }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 证券账号
        /// </summary>
        public string StockAccount { get; set; }

        /// <summary>
        /// 子一码通标识
        /// </summary>
        public char SubRiskFlag { get; set; }

        /// <summary>
        /// 风险等级
        /// </summary>
        public int RiskLevel { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public int CsfcBeginDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public int CsfcEndDate { get; set; }

    }

    /// <summary>
    /// 理财约定书模板查询请求
    /// </summary> 
    public class ExteilgOfAgreementModelQryRequest : Request
    {
        /// <summary>
        /// 构造函数
        /// </summary> 
        /// <param name="user">用户账号</param>
        public ExteilgOfAgreementModelQryRequest(IUser user)
            : base(user)
        {
        }

        /// <summary>
        /// 约定模板编号
        /// </summary>
        public string AgreeModelNo { get; set; }

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string AcctExchType { get; set; }

        /// <summary>
        /// 理财协议类型
        /// </summary>
        public string OfAgreeType { get; set; }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }
    }
}
