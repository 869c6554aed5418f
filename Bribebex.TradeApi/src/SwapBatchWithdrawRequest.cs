/*
 * Carries an account content string and a list of entrust numbers for a batch withdraw of swap
 * component orders. The constructor hands the user to the Request base and creates the list empty.
 */
using System.Collections.Generic;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 互换成分券批量撤单请求
    /// </summary>
    public class SwapBatchWithdrawRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user"></param>
        public SwapBatchWithdrawRequest(IUser user) : base(user)
        {
            // The empty list lets entrust numbers be added one by one.
            EntrustNoList = new List<string>();
        }

        private string accountContent;
        /// <summary>
        /// 帐户内容
        /// </summary>
        public string AccountContent { get { return accountContent; } set { accountContent = value; } }

        private List<string> entrustNoList;
        /// <summary>
        /// 委托编号列表
        /// </summary>
        public List<string> EntrustNoList { get { return entrustNoList; } set { entrustNoList = value; } }

    }
}
