using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Signal-only message raised after a credit order is placed.
    /// </summary>
    public class CrdtEntrustedMessage : MessageBase
    {
    }
}
