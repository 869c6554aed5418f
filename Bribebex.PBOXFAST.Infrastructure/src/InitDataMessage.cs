using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 初始化处理消息
    /// </summary>
   public  class InitDataMessage: MessageBase
    {
    }
}
