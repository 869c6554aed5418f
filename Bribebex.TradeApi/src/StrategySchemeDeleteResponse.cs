using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Delete reply for a strategy scheme, holding just a plain serial number.
    /// </summary>
    public class StrategySchemeDeleteResponse : BindableBase, IResponse
    {
        public int SerialNo { get; set; }
    }
}
