/*
 * A message type for multi-account use that adds no members to MessageBase.
 */
using Bribebex.PBOXFAST.Infrastructure;
using QUABERIX.Common.Models;


namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class MulAccountMCMessage : MessageBase
    {
    }
}
