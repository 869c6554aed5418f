namespace Bribebex.PTrade.Option
{
    /// <summary>
    /// 期权界面名称（用作提示标题）
    /// </summary>
    internal static class ScreenNames
    {
        public const string OptionEntrust = "期权委托";
    }
}
