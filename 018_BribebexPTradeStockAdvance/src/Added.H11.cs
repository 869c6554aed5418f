// Shared members of 018 that the quick/fast/grab/multi-account/handicap-spread/time-momentum screens read.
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
