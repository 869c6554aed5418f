using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Stock
{
    /// <summary>
    /// The value that SpecialRightHelper.GetRightByIndex compares a right's position with: the
    /// switched-on value ("1：启用") that its comment documents.
    /// </summary>
    internal static class SpecialRightName
    {
        internal const string StockMarketEntrust = SpecialRightHelper.SignalGuid;
    }
}
