/*
 * Plain data holder for one search entry, with the PinYinSpelling list initialised empty so
 * callers can add without a null check.
 */
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.Common
{
    public class TSearchData
    {
        public string Name { get; set; }

        public string ID { get; set; }
        public IList<string> PinYinSpelling { get; set; } = new List<string>();
        public string MarketCode { get; set; }

        public string DataBelong { get; set; }
    }
}
