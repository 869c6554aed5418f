/*
 * Holds a list of stock codes in one snake_case stock_list property.
 */
using System.Collections.Generic;

namespace Bribebex.PTrade.Core
{
    public class LocalQuantizationDataDelistingMarkerCodeRequest
    {
        public List<string> stock_list { get; set; }
    }
}
