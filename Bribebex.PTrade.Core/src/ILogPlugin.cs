/*
 * A view-backed log panel. Callers add plain-text entries with a level, or LogMessage entries,
 * each with an optional extra string, and can clear them. Owner, ShowDate and MaxCount are
 * settable.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using TORREBEX.Log;

namespace Bribebex.PTrade.Core {
    public interface ILogPlugin : IPlugin, IViewAware {
        string Owner { get; set; }
        bool ShowDate { get; set; }
        int MaxCount { get; set; }
        void AddLog(string log, HSLogLevel level = HSLogLevel.Info, string addtion = null);
        void AddLog(LogMessage log, string addtion = null);
        void Clear();
    }
}
