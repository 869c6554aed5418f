using System;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 额外资产协议签署请求
    /// </summary>
    public class ExtAssetAgreementSignRequest : Request
    {
        /// <summary>
        /// 构造函数
        /// </summary> 
        /// <param name="user">用户账号</param>
        public ExtAssetAgreementSignRequest(IUser user)
            : base(user)
        {
            // Both dates default to local time as yyyyMMdd integers, so the window is today plus
            // fifty years unless the caller sets these properties after construction.
            DateTime now = DateTime.Now;
            this.CsfcBeginDate = Int32.Parse(now.ToString("yyyyMMdd"));
            // The end date reads the clock a second time rather than reusing the begin date's
            // value.
            now = DateTime.Now;
            // On 29 February, AddYears lands on 28 February when the year fifty years on is not a
            // leap year.
            now = now.AddYears(50);
            this.CsfcEndDate = Int32.Parse(now.ToString("yyyyMMdd"));
        }
        /// <summary>
        /// 所属账户交易所类型
        /// </summary>
        public string AcctExchType { get; set; }

        /// <summary>
        /// 产品代码
        /// </summary>
        public string ProdCode { get; set; }

        /// <summary>
        /// 协议类型
        /// </summary>
        public char AgreeType { get; set; }

        /// <summary>
        /// 转账账号
        /// </summary>
        public string TransAccount { get; set; }

        /// <summary>
        /// 机构编号
        /// </summary>
        public string AgencyNo { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 一码通标志
        /// </summary>
        public char SubRiskFlag { get; set; }

        /// <summary>
        /// 风险评级
        /// </summary>
        public int RiskLevel { get; set; }

        /// <summary>
        /// 信息采集开始日期
        /// </summary>
        public int CsfcBeginDate { get; set; }

        /// <summary>
        /// 信息采集结束日期
        /// </summary>
        public int CsfcEndDate { get; set; }

        /// <summary>
        /// 约定书模板编号
        /// </summary>
        public string AgreeModelNo { get; set; }

        /// <summary>
        /// 产品TA编号
        /// </summary>
        public string ProdtaNo { get; set; }
    } 
}
