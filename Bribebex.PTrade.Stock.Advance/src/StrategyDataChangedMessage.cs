using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// 策略数据修改后消息
    /// </summary>
    public class StrategyDataChangedMessage : MessageBase
    {

    }
}
