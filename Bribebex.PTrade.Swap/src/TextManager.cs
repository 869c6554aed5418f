using System.Collections.Generic;
using System.IO;

namespace Bribebex.PTrade.Swap
{
    /// <summary>
    /// Texts of the swap screens: key=value lines of a table embedded in this assembly, loaded by
    /// name; an unknown key reads as itself.
    /// </summary>
    internal static class TextManager
    {
        public static readonly TextTable ResManager = new TextTable();

        public static string Lang(string key)
        {
            return ResManager.Get(key);
        }
    }

    internal class TextTable
    {
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public void Load(string name)
        {
            using (var stream = typeof(TextTable).Assembly.GetManifestResourceStream(name))
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int i = line.IndexOf('=');
                    if (i > 0)
                    {
                        texts[line.Substring(0, i)] = line.Substring(i + 1);
                    }
                }
            }
        }

        public string Get(string key)
        {
            return texts.TryGetValue(key, out var text) ? text : key;
        }
    }
}
