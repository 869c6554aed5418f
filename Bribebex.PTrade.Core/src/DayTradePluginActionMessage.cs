/*
 * Message published when a day-trade plugin is activated, switched or closed. It identifies the
 * plugin by group, id and type, and carries an untyped Param for extra data.
 */
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    public class DayTradePluginActionMessage : MessageBase
    {
        public DayTradePluginType PluginType
        {
            get;
            set;
        }

        public int PluginId
        {
            get;
            set;
        }
        public PluginAction PluginAction
        {
            get;
            set;
        }

        public object Param
        {
            get;
            set;
        }

        public DayTradePluginActionMessage()
        {
        }
    }
}
