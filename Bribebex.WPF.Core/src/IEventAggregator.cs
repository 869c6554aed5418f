/*
 * Hands out event objects by type; new() lets implementations create each when first needed.
 */
using System.Windows.Threading;

namespace Bribebex.WPF.Core {
    public interface IEventAggregator {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }
}
