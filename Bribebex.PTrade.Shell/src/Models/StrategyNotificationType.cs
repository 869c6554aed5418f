namespace Bribebex.PTrade.Shell
{
    /// <summary>
    /// Kinds of strategy notification; the value is the prompt's count-down, 0 taking the
    /// NotifyDownTime setting like the other notifications.
    /// </summary>
    public enum StrategyNotificationType
    {
        CallMessage = 0,
    }
}
