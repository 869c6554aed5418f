/*
 * Route request carrying a target type, a path and an optional parameter.
 */
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    public class RouteMessage : MessageBase
    {
        public RouteType Type { get; set; }

        public string Path { get; set; }

        public object Param { get; set; }
    }
}
