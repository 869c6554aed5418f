/*
 * Carries a request to record margin-client appropriateness information, adding only an
 * instruction batch number to what the Request base holds for the IUser passed in.
 */
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 融资融券客户适当性信息填写请求 
    /// </summary>
    public class AppropriateImformationRecordRequest : Request
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public AppropriateImformationRecordRequest(IUser user)
            : base(user)
        {
        }
        /// <summary>
        /// 指令批次号
        /// </summary>
        public int InstrBatchNo
        {
            get;
            set;
        }
    }
}
