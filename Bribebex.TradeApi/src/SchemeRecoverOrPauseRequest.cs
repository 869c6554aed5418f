using System.Collections.Generic;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 计划恢复或暂停请求类
    /// </summary>
    public class SchemeRecoverOrPauseRequest : Request
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SchemeRecoverOrPauseRequest(IUser user)
            : base(user)
        {
            // Defaults to '1' (start or resume), so a request built without setting this resumes
            // the schemes; set '0' to pause.
            SchemeOperateType = '1';
        }
        /// <summary>
        /// 交易柜台编号
        /// </summary>
        public string ExchangeType { get; set; }
        /// <summary>
        /// 要暂停或恢复的计划编号
        /// </summary>
        public List<long> SchemeCodes { get; set; }
        /// <summary>
        /// 计划操作类型 '0': 算法不启动或暂停交易请求
        ///              '1': 算法启动或恢复交易请求
        /// </summary>
        public char SchemeOperateType { get; set; }
        public string AlgoOrdid { get; set; }
    }
}
