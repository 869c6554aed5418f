/*
 * Withdraw reply for a scheme detail, declaring no members of its own.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class StrategySchemeDetailWithdrawResponse : BindableBase, IResponse
    {
    }
}
