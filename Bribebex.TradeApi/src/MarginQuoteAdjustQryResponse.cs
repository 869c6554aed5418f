using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 融资融券额度调整查询响应
    /// </summary>
    public class MarginQuoteAdjustQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 资金账户
        /// </summary>
        public string FundAccount { get => GetValue(() => FundAccount); set => SetValue(() => FundAccount, value); }

        /// <summary>
        /// 额度种类
        /// </summary>
        public string CrquotaType { get => GetValue(() => CrquotaType); set => SetValue(() => CrquotaType, value); }

        /// <summary>
        /// 申请融资额度
        /// </summary>
        public double FinApplyQuota { get => GetValue(() => FinApplyQuota); set => SetValue(() => FinApplyQuota, value); }

        /// <summary>
        /// 申请融券额度
        /// </summary>
        public double SloApplyQuota { get => GetValue(() => SloApplyQuota); set => SetValue(() => SloApplyQuota, value); }

        /// <summary>
        /// 申请总额度
        /// </summary>
        public double TotalApplyQuota { get => GetValue(() => TotalApplyQuota); set => SetValue(() => TotalApplyQuota, value); }

        /// <summary>
        /// 审批融资额度
        /// </summary>
        public double FinAuditQuota { get => GetValue(() => FinAuditQuota); set => SetValue(() => FinAuditQuota, value); }

        /// <summary>
        /// 审批融券额度
        /// </summary>
        public double SloAuditQuota { get => GetValue(() => SloAuditQuota); set => SetValue(() => SloAuditQuota, value); }

        /// <summary>
        /// 审批总额度
        /// </summary>
        public double TotalAuditQuota { get => GetValue(() => TotalAuditQuota); set => SetValue(() => TotalAuditQuota, value); }

        /// <summary>
        /// 信用融资额度
        /// </summary>
        public double FinCreditQuota { get => GetValue(() => FinCreditQuota); set => SetValue(() => FinCreditQuota, value); }

        /// <summary>
        /// 信用融券额度
        /// </summary>
        public double SloCreditQuota { get => GetValue(() => SloCreditQuota); set => SetValue(() => SloCreditQuota, value); }

        /// <summary>
        /// 信用总额度
        /// </summary>
        public double TotalCreditQuota { get => GetValue(() => TotalCreditQuota); set => SetValue(() => TotalCreditQuota, value); }

        /// <summary>
        /// 额度状态
        /// </summary>
        public string CrquotaStatus { get => GetValue(() => CrquotaStatus); set => SetValue(() => CrquotaStatus, value); }

        /// <summary>
        /// 生效日期
        /// </summary>
        public int ValidDate { get => GetValue(() => ValidDate); set => SetValue(() => ValidDate, value); }

        /// <summary>
        /// 业务流水
        /// </summary>
        public string SerialNo { get => GetValue(() => SerialNo); set => SetValue(() => SerialNo, value); }

        /// <summary>
        /// 申请日期
        /// </summary>
        public int InitDate { get => GetValue(() => InitDate); set => SetValue(() => InitDate, value); }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get => GetValue(() => Remark); set => SetValue(() => Remark, value); }

        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr { get; set; }
    }
}
