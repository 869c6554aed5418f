/*
 * Carries an EntrustBs character, a selected QuoteCode, a price and an amount as plain settable
 * properties with no validation.
 */
using QUABERIX.Common.Models;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class PluginTransferInfo
    {
        public char EntrustBs { get; set; }
        public QuoteCode SelectCode { get; set; }
        public double EntrustPrice { get; set; }
        public int EntrustAmount { get; set; }

    }
}
