/*
 * Pairs a Type string with strategy ids held in one string.
 */
using System;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class ZALBELIXStrategyMessage:   MessageBase
    {
        public string Type { get; set; }
        public string StrategyIds{ get; set; }
    }
}
