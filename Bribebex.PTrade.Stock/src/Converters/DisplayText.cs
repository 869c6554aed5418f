namespace Bribebex.PTrade.Stock.Converters
{
    /// <summary>
    /// 样式转换器显示的文字
    /// </summary>
    public static class DisplayText
    {
        public const string TEXT_BUY = "买入";
        public const string TEXT_SELL = "卖出";
        public const string TEXT_OPEN_POSITION = "开仓";
        public const string TEXT_CLOSE_POSITION = "平仓";
        public const string TEXT_WAITORDER = "待下单";
        public const string TEXT_ORDERED = "已下单";
        public const string TEXT_SUCCESSED = "成功";
        public const string TEXT_RELATED = "关联";
        public const string TEXT_PURCHASE = "申购";
        public const string TEXT_REDEMPTION = "赎回";
    }
}
