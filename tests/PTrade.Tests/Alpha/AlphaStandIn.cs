using AlphaServer;
using QUABERIX.Component.Alpha;
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace PTrade.Tests.Alpha
{
    /// <summary>
    /// Starts the alpha server stand-in once and points the component's settings at it, before any
    /// alpha session type reads them.
    /// </summary>
    internal static class AlphaStandIn
    {
        private static readonly Lazy<AlphaStandInServer> server = new Lazy<AlphaStandInServer>(() =>
        {
            var standIn = new AlphaStandInServer().Start();
            string dir = Path.Combine(Path.GetTempPath(), "alpha-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var factor = new XElement("FactorAnalysisService",
                new XElement("GetProgressTimeOut", "6"), new XElement("Host", standIn.Host),
                new XElement("TimeOut", "5000"), new XElement("GetProgressInterval", "1"),
                AlphaStandInServer.Paths.Select(p => new XElement(p.Key, p.Value)),
                new XElement("IsEnableBacktestStopApi", "1"));
            // The component appends "\SystemSettings.xml" to the directory it is given; the XML
            // loader reads that back as a path, so the file lies in the directory itself.
            new XDocument(new XElement("SystemSettings", factor)).Save(Path.Combine(dir, "SystemSettings.xml"));
            AlphaStatic.SetSystemConfigDir(dir);
            return standIn;
        });

        public static AlphaStandInServer Server => server.Value;
    }
}
