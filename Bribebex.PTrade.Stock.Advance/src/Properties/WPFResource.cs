namespace Bribebex.PTrade.Stock.Advance.Properties
{
    /// <summary>
    /// 消息框标题与提示文字（智能算法方案查询所读的条目）
    /// </summary>
    internal static class WPFResource
    {
        internal static string PromptInfo { get { return "提示信息"; } }
        internal static string PromptSucced { get { return "成功"; } }
        internal static string Confirm { get { return "确认"; } }
        internal static string NotSelectAnyResult { get { return "未选中任何记录"; } }
    }
}
