/*
 * Message payload derived from MessageBase, carrying a title, contract type and status display
 * strings, and a flag.
 */
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Margin.Models
{
    public class MarginBeltModeMessage : MessageBase
    {
        public string Title { get; set; }

        public string ShowContractType { get; set; }

        public string ShowContractStatus { get; set; }

        public bool IsPointCompact { get; set; }
    }
}
