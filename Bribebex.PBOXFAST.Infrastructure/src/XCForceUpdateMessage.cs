using Bribebex.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 强制更新提醒
    /// </summary>
    public class XCForceUpdateMessage
    {
    }
}
