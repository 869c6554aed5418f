// The caption of the multi-account new-share screen's result box, which no file of 018 holds.
namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// 界面提示文字（多账户新股申购的结果框标题）
    /// </summary>
    internal static class UiR
    {
        internal static string Query { get { return "查询"; } }
    }
}
