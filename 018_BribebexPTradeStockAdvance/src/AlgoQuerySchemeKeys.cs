namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// Algo tree groups that the scheme tab compares its group with: the ordinary algo bar's 202 (AlgoBarViewModel,
    /// AlgoTradeViewModel), the T0 algo trade's 201 (AlgoTradeT0ViewModel; the tab's sync-password check pairs 201
    /// with 202) and the north-east bar's 175 (AlgoBarNorthEastViewModel).
    /// </summary>
    internal enum TreeNodeType
    {
        Northeast = 175,
        AlgorithmicT0 = 201,
        AlgorithmicT2 = 202
    }

    /// <summary>
    /// Keys into the program's own settings; each value is the key's own name, and the shipped settings hold no value under it.
    /// </summary>
    internal static class AlgoHelper
    {
        internal const string DayBusinessAlgorithmSet = "AlgoHelper.DayBusinessAlgorithmSet";
        internal const string StartTime = "StartTime";
        internal const string EndTime = "EndTime";
    }

    /// <summary>
    /// Format of the times kept in the settings, as the shipped settings write them (DailyRestartTime "00:00:00").
    /// </summary>
    internal static class SystemSettingHelper
    {
        internal const string timeFormat = "HH:mm:ss";
    }
}
