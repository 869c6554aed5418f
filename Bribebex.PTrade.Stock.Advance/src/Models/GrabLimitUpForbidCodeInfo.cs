using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 抢涨停禁止交易的合约：来源为自主添加、导入或触发后自动禁止
    /// </summary>
    public class GrabLimitUpForbidCodeInfo : BindableBase
    {
        public const string AUTO_FORBID_SOURCE = "自动禁止";

        public string StockCode { get; set; }
        public string StockName { get; set; }
        public string MarketCode { get; set; }
        public string ExchangeType { get; set; }
        public string Source { get; set; }

        public bool IsChecked { get => GetValue(() => IsChecked); set => SetValue(() => IsChecked, value); }
    }
}
