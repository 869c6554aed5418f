/*
 * A trade screen plugin composed of three settable panels: entrust, quotation and the query group
 * panel.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core {
    public interface ITradePlugin : IPlugin, IViewAware {
        IEntrustPanel EntrustPanel { get; set; }
        IQuotationPanel QuotationPanel { get; set; }
        IQueryGroupPanel QueryGroupPanel { get; set; }
    }
}
