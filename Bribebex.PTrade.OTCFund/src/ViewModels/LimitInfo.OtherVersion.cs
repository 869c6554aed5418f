// Another version's LimitInfo, moved aside (Left out): the built Bribebex.PTrade.OTCFund.LimitInfo holds the
// limits that QueryOTCShareViewModel, SetLimitViewModel and LimitNoticeViewModel read; nothing reads these members.
namespace Bribebex.PTrade.OTCFund.ViewModels
{
    /// <summary>
    /// 限额信息
    /// </summary>
    public class LimitInfo
    {
        /// <summary>
        /// 基金名称
        /// </summary>
        public string ProdName { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        public string PrimLimit { get; set; }

        /// <summary>
        /// 累计额度
        /// </summary>
        public string SumLimit { get; set; }

        /// <summary>
        /// 业务名称
        /// </summary>
        public string BusinName { get; set; }

        /// <summary>
        /// 下次不再提醒
        /// </summary>
        public bool NoRemind { get; set; }
    }
}
