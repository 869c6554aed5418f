namespace Bribebex.TradeApi
{
    /// <summary>
    /// 字典查询请求
    /// </summary>
    public class DictQryRequest : Request
    {
        /// <summary>
        /// Both the entry and the subentry are strings and may be left null. This type does not
        /// state which one is required.
        /// </summary>
        public DictQryRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 字典条目
        /// </summary>
        public string DictEntry { get; set; }

        /// <summary>
        /// 字典子条目
        /// </summary>
        public string Subentry { get; set; }
    }
}
