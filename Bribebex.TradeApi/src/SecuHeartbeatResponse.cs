/*
 * Represents a heartbeat reply as a response type that carries no data.
 */
using TORREBEX.Communication;
using Newtonsoft.Json;
using Bribebex.Core;
// ReSharper disable InconsistentNaming

namespace Bribebex.TradeApi
{
    public class SecuHeartbeatResponse : IResponse
    {
    }
}
