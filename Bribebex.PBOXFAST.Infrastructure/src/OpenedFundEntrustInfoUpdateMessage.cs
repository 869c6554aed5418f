using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 基金委托信息更新消息
    /// </summary>
    public class OpenedFundEntrustInfoUpdateMessage : MessageBase
    {
        
    }
}
