using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 归还申请撤销请求类
    /// </summary>
    public class RefApplyWithdrawRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user">用户</param>
        public RefApplyWithdrawRequest(IUser user):base(user){}
        /// <summary>
        /// 申请委托批号
        /// </summary>
        /// <remarks>来自查询返回</remarks>
        public string RefpreapplyId {get;set;}

    }
}
