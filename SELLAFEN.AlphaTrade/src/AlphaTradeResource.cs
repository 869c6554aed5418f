using SELLAFEN.AlphaTrade.Properties;

namespace SELLAFEN.AlphaTrade
{
    /// <summary>Texts of the alpha-trade screens, read from the module's resources.</summary>
    public static class AlphaTradeResource
    {
        public static string ATPortfolioMonitorItem008 { get { return Resources.ResourceManager.GetString("ATPortfolioMonitorItem008", Resources.Culture); } }

        public static string AlphaTrade042 { get { return Resources.ResourceManager.GetString("AlphaTrade042", Resources.Culture); } }

        public static string MessageBox_Tips { get { return Resources.ResourceManager.GetString("MessageBox_Tips", Resources.Culture); } }
    }

    /// <summary>Looks texts up by key in the module's resources; an unknown key is returned as it is.</summary>
    public class LocalizationManager
    {
        public static readonly LocalizationManager Instance = new LocalizationManager();

        public string LoadStringResource(string key)
        {
            return Resources.ResourceManager.GetString(key, Resources.Culture) ?? key;
        }
    }

    internal static class ObjectExtensions
    {
        public static bool IsNotNull(this object value)
        {
            return value != null;
        }
    }
}
