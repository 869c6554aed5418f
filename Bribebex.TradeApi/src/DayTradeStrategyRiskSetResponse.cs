using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 日间交易风控设置响应
    /// </summary>
    public class DayTradeStrategyRiskSetResponse : BindableBase, IResponse
    {
    }
}
