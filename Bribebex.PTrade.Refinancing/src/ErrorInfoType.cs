namespace Bribebex.PTrade.Refinancing
{
    /// <summary>
    /// 错误提示的标题
    /// </summary>
    internal static class ErrorInfoType
    {
        public const string Entrust = "委托";
    }
}
