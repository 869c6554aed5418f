namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 窗口RPA消息
    /// </summary>
    public partial class WindowRPAMessage : MessageBase
    {
        /// <summary>
        /// 是否运行RPA
        /// </summary>
        public int IsRunRPA { get; set; }
    }
}
