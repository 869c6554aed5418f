/*
 * Extends EntrustResponse with a contract number, named as in the query listings, and a return
 * message.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 融资合约展期
    /// 
    /// </summary>    
    public class RefApplyExtResponse : EntrustResponse
    {
        #region " 属性 "

        /// <summary>
        /// 融资融券预处理合同编号
        /// </summary>		
        public string RefpreapplyId { get; set; }


        #endregion
        /// <summary>
        /// RefApplyExtResponse
        /// </summary>
        public RefApplyExtResponse()
        {
        }

        /// <summary>
        /// Plain auto-property, null until set, with no change notification.
        /// </summary>
        public string RetMessage { get; set; }
    }
}
