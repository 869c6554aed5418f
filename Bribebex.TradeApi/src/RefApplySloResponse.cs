/*
 * Another EntrustResponse subclass that adds only a contract number and a return message of its
 * own.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 融资融券预处理合同状态
    /// </summary>    
    public class RefApplySloResponse : EntrustResponse
    {
        #region " 属性 "

        /// <summary>
        /// 融资融券预处理合同编号
        /// </summary>		
        public string RefpreapplyId { get; set; }


        #endregion
        /// <summary>
        /// RefApplySloResponse
        /// </summary>
        public RefApplySloResponse()
        {
        }

        /// <summary>
        /// Null until a caller assigns it, since the constructor sets nothing.
        /// </summary>
        public string RetMessage { get; set; }
    }
}
