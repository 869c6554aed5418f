/*
 * Bindable model holding a side code, an entrust type code and a description. MonitorItem reads
 * EntrustBS through TriggerAction.MonitorType, where '1' selects buy and any other value selects
 * sell.
 */
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PBOXFAST.StrategyMonitor.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.StrategyMonitor.Models
{
    public class MonitorType: BindableBase
    {
        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }
        public char EntrustType
        {
            get { return GetValue(() => EntrustType); }
            set { SetValue(() => EntrustType, value); }
        }
        public string Description
        {
            get { return GetValue(() => Description); }
            set { SetValue(() => Description, value); }
        }
    }

}
