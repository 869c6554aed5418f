/*
 * Holds a stock code list and a period string for one request.
 */
using System.Collections.Generic;

namespace Bribebex.PTrade.Core
{
    public class LocalQuantizationDataKlineRequest
    {
        public List<string> stock_list { get; set; }

        public string period { get; set; }
    }
}
