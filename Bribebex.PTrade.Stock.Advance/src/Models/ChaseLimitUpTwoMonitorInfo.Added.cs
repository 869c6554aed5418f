using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public partial class ChaseLimitUpTwoMonitorInfo
    {
        /// <summary>
        /// 行显示状态（仅显示可撤单时隐藏无可撤委托的行）
        /// </summary>
        public ControlVisibility Visibility
        {
            get { return GetValue(() => Visibility); }
            set { SetValue(() => Visibility, value); }
        }

        /// <summary>
        /// 评估结果，换日时清空
        /// </summary>
        public string EvaluateResult
        {
            get { return GetValue(() => EvaluateResult); }
            set { SetValue(() => EvaluateResult, value); }
        }

        /// <summary>
        /// 行情最小价格（最小变动价位），小于等于0为非法代码
        /// </summary>
        public decimal MinSalePrice { get; set; }

        /// <summary>
        /// 标的状态，委托后进入企稳监测；未委托时为空
        /// </summary>
        public ChaseLimitUpTwoStockState? StockState { get; set; }

        /// <summary>
        /// 由代码表行情设置基础信息（导入时使用，参数由模板补齐）
        /// </summary>
        public void SetBaseInfo(QuoteSnapshot quote)
        {
            StockCode = quote.ProdCode;
            MarketCode = quote.MarketCode;
            ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(quote.MarketCode);
            StockName = quote.Name;
            MinSalePrice = quote.TickSize;
        }
    }

    /// <summary>
    /// 监控行显示状态
    /// </summary>
    public enum ControlVisibility
    {
        Visible,
        Hidden
    }

    /// <summary>
    /// 追板二标的状态
    /// </summary>
    public enum ChaseLimitUpTwoStockState
    {
        /// <summary>
        /// 企稳监测
        /// </summary>
        Stabilizing
    }
}
