namespace Bribebex.PTrade.DayTrade
{
    /// <summary>
    /// Caption of the day-trade module's message boxes.
    /// </summary>
    internal static class Constants
    {
        public const string ModuleName = "日内交易";
    }
}
