using TORREBEX.Communication;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// OTC直销历史查询-应答
    /// </summary>
    public class OTCHisDirectQryResponse : Response
    {
        /// <summary>
        /// Parameterless constructor lets a serializer build one record per reply row. Fields match
        /// OTCDirectQryResponse except that this history record has no OperatorName and none of the
        /// CanWithdraw, CanAudit or CanExcute flags, so code shared between the two queries cannot
        /// read those here. Numeric fields left out of a reply stay at zero, and DirectStatus and
        /// DividendWay stay at the null character, so an empty value cannot be told apart from a
        /// real zero. EntrustBalance is a double, so amounts may carry binary rounding.
        /// </summary>
        public OTCHisDirectQryResponse() { }

        /// <summary>
        /// 初始日期
        /// </summary>
        public int InitDate { get; set; }

        /// <summary>
        /// 直销编号
        /// </summary>
        public int DirectNo { get; set; }

        /// <summary>
        /// 直销状态
        /// </summary>
        public char DirectStatus { get; set; }

        /// <summary>
        /// 直销业务类型
        /// </summary>
        public string DirectbusiType { get; set; }

        /// <summary>
        /// 基金账户
        /// </summary>
        public string FundAccount { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        public string OperatorNo { get; set; }

        /// <summary>
        /// 产品交易账户
        /// </summary>
        public string ProdtaNo { get; set; }

        /// <summary>
        /// 产品代码
        /// </summary>
        public string ProdCode { get; set; }

        /// <summary>
        /// 转换产品交易账户
        /// </summary>
        public string SwitchProdtaNo { get; set; }

        /// <summary>
        /// 转换产品代码
        /// </summary>
        public string SwitchProdCode { get; set; }

        /// <summary>
        /// 委托时间
        /// </summary>
        public int EntrustTime { get; set; }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount { get; set; }

        /// <summary>
        /// 委托金额
        /// </summary>
        public double EntrustBalance { get; set; }

        /// <summary>
        /// 分红方式
        /// </summary>
        public char DividendWay { get; set; }

        /// <summary>
        /// 配号明细编号
        /// </summary>
        public string AllotNo { get; set; }

        /// <summary>
        /// 审核操作员字串
        /// </summary>
        public string AuditOperatorNoStr { get; set; }

        /// <summary>
        /// 审核日期
        /// </summary>
        public int AuditDate { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public int AuditTime { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 头寸组字串
        /// </summary>
        public string PositionStr { get; set; }
        public char Actions { get; set; }
        public string PageResponse { get; set; }
        public string PgnsInfo { get; set; }
        public string BkAcctSealNo { get; set; }
        public string OTCHisDirect { get; set; }
    }
}
