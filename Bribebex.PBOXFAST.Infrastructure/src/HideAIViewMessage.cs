/*
 * Carries no data; the message type itself is the signal.
 */
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PBOXFAST.Infrastructure
{
   public class HideAIViewMessage :MessageBase
    {
    }
}
