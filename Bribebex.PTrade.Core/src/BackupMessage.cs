using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Signal-only message with no payload; the type itself is the event.
    /// </summary>
    public class BackupMessage : MessageBase
    {
    }
}
