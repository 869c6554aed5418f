namespace Bribebex.PTrade.Option
{
    /// <summary>
    /// 期权行权的输入提示
    /// </summary>
    internal static class Tips
    {
        public const string ERROR_36030 = "请输入正确的期权合约代码！";
        public const string ERROR_36007 = "请输入委托价格！";
        public const string ERROR_36031 = "请输入行权数量！";
        public const string ERROR_36033 = "委托价格超过价格限制，请重新输入！";
        public const string ERROR_36034 = "行权数量超过可行权数量，请重新输入！";
    }
}
