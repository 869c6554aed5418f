/*
 * Pairs a free-form Type string with a stock code, unvalidated.
 */
using System;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class ZALBELIXStockMessage : MessageBase
    {
        public string Type { get; set; }
        public string StockCode { get; set; }
    }
}
