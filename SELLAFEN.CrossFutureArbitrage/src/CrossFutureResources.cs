using System.Collections.Generic;

namespace SELLAFEN.CrossFutureArbitrage
{
    /// <summary>Texts of the cross-futures module's messages, looked up by key; an unknown key gives the key.</summary>
    internal static class AppResources
    {
        private static readonly Dictionary<string, string> texts = new Dictionary<string, string>
        {
            { "Tip", "提示" },
            { "AddMonitorError", "添加监控失败" },
        };

        public static string Query(string key)
        {
            string text;
            return texts.TryGetValue(key, out text) ? text : key;
        }
    }

    /// <summary>Stand-in for the hidden string table: nothing is decoded; each index gives an opaque token, the same one each time.</summary>
    internal static class Localization
    {
        internal static class StringTable
        {
            public static string TiVW2LJEJZ(int index)
            {
                return "{StringTable:" + index + "}";
            }
        }
    }

    /// <summary>Where the module keeps its arbitrage records.</summary>
    internal static class Configuration
    {
        public const string ProjectName = "CrossFutureArbitrage";
        public const string Path = "CF_ArbitrageData.json";
    }
}
