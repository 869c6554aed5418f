using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace PTrade.Tests.Information
{
    /// <summary>Writes an information adapter configuration file as the program reads it.</summary>
    internal static class InformationConfig
    {
        public static string Write(string assembly, string className, params string[] keysAndValues)
        {
            string file = Path.Combine(Path.GetTempPath(), "InfoAdapterConfig-" + Guid.NewGuid().ToString("N") + ".xml");
            var properties = Enumerable.Range(0, keysAndValues.Length / 2)
                .Select(i => new XElement("Property", new XAttribute("Key", keysAndValues[2 * i]), new XAttribute("Value", keysAndValues[2 * i + 1])));
            new XDocument(new XElement("InfoAdapterConfig",
                new XElement("Adapter", new XAttribute("Name", "information"), new XAttribute("Assembly", assembly), new XAttribute("Class", className),
                    new XElement("CustomData", properties)))).Save(file);
            return file;
        }
    }
}
