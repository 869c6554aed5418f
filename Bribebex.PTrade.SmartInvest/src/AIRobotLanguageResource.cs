using System.Windows;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// Texts of the current language: the string resource of that key in the application's
    /// resources, else the key itself.
    /// </summary>
    public class AIRobotLanguageResource
    {
        public static AIRobotLanguageResource Instance { get; } = new AIRobotLanguageResource();

        public string Find(string key)
        {
            return Application.Current?.TryFindResource(key) as string ?? key;
        }
    }
}
