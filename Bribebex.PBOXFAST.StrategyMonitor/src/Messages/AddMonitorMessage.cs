using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.StrategyMonitor.Models;

namespace Bribebex.PBOXFAST.StrategyMonitor.Messages
{
    /// <summary>
    /// ¹ÉÆ±¼à¿Ø·çÏòÏûÏ¢
    /// </summary>
    public class AddMonitorMessage : MessageBase
    {
        /// <summary>
        /// ÐÂÔö¼à¿Ø×Ó´°¿ÚViewModel
        /// </summary>
        public object AddMonitorItemViewModel { get; set; }

        /// <summary>
        /// ÐÂÔö¼à¿Ø×Ó´°¿ÚÀàÐÍ
        /// </summary>
        public AddMonitorWindowType AddMonitorWindowType { get; set; }

        /// <summary>
        /// ¼à¿Ø¶ÔÏó
        /// </summary>
        public MonitorItem MonitorItem { get; set; }
    }
}
