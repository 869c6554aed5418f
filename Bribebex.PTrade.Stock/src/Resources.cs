namespace Bribebex.PTrade.Stock
{
    /// <summary>
    /// 提示信息文字（基金分拆合并、债券协商成交、点击成交）
    /// </summary>
    internal static class Resources
    {
        internal const string Hint = "提示";
        internal const string TITLE_TIPS = "提示";
        internal const string TITLE_ERROR = "错误";
        internal const string ErrorTitle = "错误";
        internal const string SuccessTitle = "成功";
        internal const string ConfirmSuccess = "确认已提交，委托编号：{0}";
        internal const string ERROR_SELL_OUTFITCODE = "请输入正确的基金代码";
        internal const string ERROR_BUY_OUTFITCODE = "请输入正确的转入基金代码";
        internal const string ERROR_ENTRUST_AMOUNT = "请输入正确的委托数量";
        internal const string OVER_LIMIT_ENTRUST_AMOUNT = "超出限制的委托数量";
        internal const string ERROR_TRANSCODE = "转换代码与所选目标不一致，请重新选择";
        internal const string EntrustProp = "点击成交";
        internal const string BondTraderInfo = "本方交易员:{0} 本方资产账号:{1}[{2}]";
        internal const string OppoBondTraderInfo = "对手方交易员:{0} 对手方资产账号:{1}";
    }
}
