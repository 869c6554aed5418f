using TORREBEX.Communication;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// OTC直销查询-应答
    /// </summary>
    public class OTCDirectQryResponse : Response
    {
        /// <summary>
        /// Parameterless constructor lets a serializer build one record per reply row. Compared
        /// with the history record, it adds OperatorName and the three flags CanWithdraw, CanAudit
        /// and CanExcute, which say which follow-up actions the reply allows for this order. Flags
        /// absent from the reply default to false, which reads the same as an action that is not
        /// allowed. Numeric fields left out stay at zero, and char fields stay at the null
        /// character, so a missing value looks like a real zero.
        /// </summary>
        public OTCDirectQryResponse() { }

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
        /// 操作员姓名
        /// </summary>
        public string OperatorName { get; set; }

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

        /// <summary>
        /// 可否撤单
        /// </summary>
        public bool CanWithdraw { get; set; }

        /// <summary>
        /// 可否审核
        /// </summary>
        public bool CanAudit { get; set; }

        /// <summary>
        /// 可否执行
        /// </summary>
        public bool CanExcute { get; set; }
        public char Actions { get; set; }
        public string PageResponse { get; set; }
        public string PgnsInfo { get; set; }
        public string BkAcctSealNo { get; set; }
        public string OTCDirect { get; set; }
    }
}
