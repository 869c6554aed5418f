namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 控件信息类
    /// </summary>
    public class TimeToSellMessage : MessageBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="isChecked">是否被选择</param>
        /// <param name="sellTime">卖出时间</param>
        /// <param name="isMA5">5日均线是否被选择</param>
        public TimeToSellMessage(bool isChecked, bool isMA5, string sellTime)
        {
            // The parameters run isChecked, isMA5, sellTime, which differs from the order of the
            // parameter docs above. Positional callers must follow the signature, or the two bools
            // can be swapped without any compile error.
            IsChecked = isChecked;
            IsMA5 = isMA5;
            SellTime = sellTime;
        }

        /// <summary>
        /// 是否被选择
        /// </summary>
        public bool IsChecked { get; set; }

        /// <summary>
        /// 5日均线是否被选择
        /// </summary>
        public bool IsMA5 { get; set; }

        /// <summary>
        /// 卖出时间
        /// </summary>
        public string SellTime { get; set; }
    }
}
