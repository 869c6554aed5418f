/*
 * Detail build reply carrying a serial number, error text and fund account as auto-properties.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class StrategySchemeDetailBuildResponse : BindableBase, IResponse
    {
        public int SerialNo { get; set; }
        public string ErrorInfo { get; set; }
        public string FundAccount { get; set; }
    }
}
