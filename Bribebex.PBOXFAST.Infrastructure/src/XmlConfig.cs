using System;
using System.IO;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Where grid layouts and other per-user files are kept, beside the program.
    /// </summary>
    internal static class XmlConfig
    {
        public static string DataStorePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DataStore"); }
        }
    }
}
