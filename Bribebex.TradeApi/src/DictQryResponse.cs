namespace Bribebex.TradeApi
{
    /// <summary>
    /// Each instance holds one dictionary entry, one subentry and its prompt text.
    /// </summary>
    public class DictQryResponse : IResponse
    {
        /// <summary>
        /// 字典项目
        /// </summary>
        public string DictEntry { get; set; }
        /// <summary>
        /// 字典子项
        /// </summary>
        public string Subentry { get; set; }
        /// <summary>
        /// 字典项目提示信息
        /// </summary>
        public string DictPrompt { get; set; }
    }

}
