/*
 * A view-backed query panel. OnRefresh runs asynchronously, Filter holds a Predicate<object>, and
 * two flags control showing the refresh option and its icon.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Core {
    public interface IQueryPlugin : IPlugin, IViewAware {
        bool ShowRefresh { get; set; }
        bool ShowRefreshIcon { get; set; }
        System.Predicate<object> Filter { get; set; }
        System.Threading.Tasks.Task OnRefresh();
        string QueryProp { get; set; }
    }
}
