/*
 * Build reply for a strategy scheme, holding just a plain serial number.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class StrategySchemeBuildResponse : BindableBase, IResponse
    {
        public int SerialNo { get; set; }
    }
}
