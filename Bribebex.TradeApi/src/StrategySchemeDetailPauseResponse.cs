/*
 * Pause reply for a scheme detail, holding just a plain serial number.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class StrategySchemeDetailPauseResponse : BindableBase, IResponse
    {
        public int SerialNo { get; set; }
    }
}
