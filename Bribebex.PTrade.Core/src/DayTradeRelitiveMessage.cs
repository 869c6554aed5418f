/*
 * Message whose only payload is one entrust plugin.
 */
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    public class DayTradeRelitiveMessage : MessageBase
    {
        public IDayTradeEntrustPlugin EntrustPlugin
        {
            get;
            set;
        }

        public DayTradeRelitiveMessage()
        {
        }
    }
}
