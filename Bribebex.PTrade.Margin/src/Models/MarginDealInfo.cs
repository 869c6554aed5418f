/*
 * Bindable model class that declares no members beyond those of BindableBase.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.Models
{
    public class MarginDealInfo : BindableBase
    {
    }
}
