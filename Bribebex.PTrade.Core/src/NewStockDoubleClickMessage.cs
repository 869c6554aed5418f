using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Carries the code of the new stock row that was double-clicked.
    /// </summary>
    public class NewStockDoubleClickMessage : MessageBase
    {
        public QuoteCode QuoteCode { get; set; }
    }
}
