/*
 * An empty bindable model that adds nothing to what BindableBase provides.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.Models
{
    public class MarginTradeInfo : BindableBase
    {
    }
}
