/*
 * Bindable model with no members of its own, adding nothing beyond BindableBase.
 */
using QUABERIX.Adapter.Quote;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Strategy;
using Bribebex.PBOXFAST.StrategyMonitor.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.StrategyMonitor.Models
{
    public class MonitorService : BindableBase
    {
    }
}
