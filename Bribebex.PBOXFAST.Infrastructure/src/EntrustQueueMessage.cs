/*
 * Carries queue data for one stock: best bid and offer prices, a uint list per side, and an
 * EffectType char.
 */
using System.Collections.Generic;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class EntrustQueueMessage : MessageBase
    {
        public decimal BidPrice1 { get; set; }

        /// <summary>
        /// Stays null until assigned, because no list is created here.
        /// </summary>
        public List<uint> BidItems { get; set; }

        public decimal OfferPrice1 { get; set; }

        public List<uint> OfferItems { get; set; }

        public string StockCode { get; set; }

        public char EffectType { get; set; }
    }
}
