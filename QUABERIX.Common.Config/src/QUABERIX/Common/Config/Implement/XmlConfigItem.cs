/*
 * One serialized key and value pair: XmlSerializer skips StringValue and writes Value instead,
 * wrapping the text in a CDATA section built from a shared XmlDocument.
 */
using System.Xml;
using System.Xml.Serialization;

namespace QUABERIX.Common.Config.Implement
{
    public class XmlConfigItem
    {
        private static readonly XmlDocument xmlDocument = new XmlDocument();
        private string _key;
        public string Key { get => _key; set => _key = value; }
        [XmlIgnore]
        public string StringValue;
        public XmlCDataSection Value { get => xmlDocument.CreateCDataSection(StringValue); set => StringValue = value.Value; }
    }
}
