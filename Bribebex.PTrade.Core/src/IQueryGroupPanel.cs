/*
 * Groups IQueryPlugin panels and tracks the Current one. Callers switch panels by instance, by
 * title, by panel type, or by type and title together.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using System.Collections.Generic;

namespace Bribebex.PTrade.Core {
    public interface IQueryGroupPanel : IPlugin, IViewAware {
        ICollection<IQueryPlugin> Panels { get; }
        IQueryPlugin Current { get; }
        void Select(IQueryPlugin panel);
        void Select(string title);
        void Select<T>() where T : IQueryPlugin;
        void Select<T>(string title) where T : IQueryPlugin;
    }
}
