using AlphaServer;
using QUABERIX.Component.Alpha;
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace PTrade.Tests.Alpha
{
    /// <summary>
    /// Starts the alpha server stand-in once where the component's shipped settings
    /// (Config\SystemSettings.xml beside the program) point it.
    /// </summary>
    internal static class AlphaStandIn
    {
        private static readonly Lazy<AlphaStandInServer> server = new Lazy<AlphaStandInServer>(() =>
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config");
            // The test host's base directory ends in no separator, so the component, which appends
            // "Config\SystemSettings.xml" to it, is given the shipped folder itself.
            AlphaStatic.SetSystemConfigDir(dir);
            var settings = XDocument.Load(Path.Combine(dir, "SystemSettings.xml"));
            return new AlphaStandInServer(new Uri(settings.Descendants("Host").First().Value).Port).Start();
        });

        public static AlphaStandInServer Server => server.Value;
    }
}
