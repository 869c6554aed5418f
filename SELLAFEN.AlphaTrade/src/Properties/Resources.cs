using System.Globalization;
using System.Resources;

namespace SELLAFEN.AlphaTrade.Properties
{
    /// <summary>The alpha-trade module's texts (Properties/Resources.resx).</summary>
    public static class Resources
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager
        {
            get { return resourceManager ?? (resourceManager = new ResourceManager("SELLAFEN.AlphaTrade.Properties.Resources", typeof(Resources).Assembly)); }
        }

        public static CultureInfo Culture { get; set; }

        public static string Portf_CancelHint { get { return ResourceManager.GetString("Portf_CancelHint", Culture); } }

        public static string Promotion_DeletePortfolio { get { return ResourceManager.GetString("Promotion_DeletePortfolio", Culture); } }

        public static string Operation_Delete { get { return ResourceManager.GetString("Operation_Delete", Culture); } }

        public static string Promotion_ComponentUpdateSucceeded { get { return ResourceManager.GetString("Promotion_ComponentUpdateSucceeded", Culture); } }
    }
}
