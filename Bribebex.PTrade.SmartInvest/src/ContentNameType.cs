namespace Bribebex.PTrade.SmartInvest
{
    public class ContentNameType
    {
        /// <summary>
        /// 这个不知道有什么用，初始化与Market相同
        /// </summary>
        public string contentName { get; set; }

        /// <summary>
        /// Factor为因子
        /// </summary>
        public string contentType { get; set; }

        /// <summary>
        /// factorId，用于搜索图
        /// </summary>
        public string contentFactorId { get; set; }
    }
}
