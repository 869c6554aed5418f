namespace Bribebex.TradeApi
{
    /// <summary>
    /// 菜单操作记录
    /// </summary>
    public class MenuOperationInfo
    {
        /// <summary>
        /// 交易菜单ID
        /// 栏目代码：如“020001”
        /// </summary>
        public string MenuId { get; set; }

        /// <summary>
        /// 用户行为
        /// </summary>
        public string UserAction { get; set; }
        /// <summary>
        /// 当前日期
        /// </summary>
        public int CurrDate { get; set; }
        /// <summary>
        /// 当前时间
        /// </summary>
        public int CurrTime { get; set; }
    }
}
