namespace Bribebex.WPF.Core
{
    /// <summary>
    /// The values match System.Windows.MessageBoxImage, so casts between them keep their meaning.
    /// The system has no success icon: Success stands with Information.
    /// </summary>
    public enum MessageBoxImage
    {
        None = 0,
        Hand = 16,
        Stop = 16,
        Error = 16,
        Question = 32,
        Exclamation = 48,
        Warning = 48,
        Asterisk = 64,
        Information = 64,
        Success = 64
    }
}
