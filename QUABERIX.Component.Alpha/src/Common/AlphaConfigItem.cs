/*
 * Represents one node of the configuration tree: Key, Value and Name map to XML attributes, other
 * attributes are kept in Attributes, and child nodes are repeated Item elements. Its indexer and
 * HasItem mirror those on the root, one level down.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace QUABERIX.Component.Alpha.Common
{
    public class AlphaConfigItem
    {
        [XmlAttribute("Key")]
        public string Key { get; set; }
        [XmlAttribute("Value")]
        public string Value { get; set; }
        [XmlAttribute("Name")]
        public string Name { get; set; }
        [XmlElement("Item")]
        public List<AlphaConfigItem> Items { get; set; }

        [XmlAnyAttribute]
        public List<XmlAttribute> Attributes { get; set; }

        public AlphaConfigItem()
        {
            Items = new List<AlphaConfigItem>();
            Attributes = new List<XmlAttribute>();
        }

        public string GetAttribute(string name)
        {
            // Matches on the attribute's qualified name; returns null when absent.
            var att = Attributes.Find(x => x.Name == name);
            if (att != null)
            {
                return att.Value;
            }
            return null;
        }
        public void SetAttribute(string name, string value)
        {
            var att = Attributes.Find(x => x.Name == name);
            if (att != null)
            {
                att.Value = value;
            }
            else
            {
                // A throwaway document only serves as the factory for the new attribute; the
                // attribute is then held in the list and written back on serialization.
                var doc = new XmlDocument();
                att = doc.CreateAttribute(name);
                att.Value = value;
                Attributes.Add(att);
            }
        }
        public AlphaConfigItem this[string key]
        {
            get
            {
                // Reading a missing key appends an empty child with that key, so the tree grows on
                // access.
                var config = Items.Find(x => x.Key == key);
                if (config == null)
                {
                    config = new AlphaConfigItem { Key = key };
                    Items.Add(config);
                }
                return config;
            }
        }
        public bool HasItem(string path)
        {
            var key = path;
            // Recurses segment by segment without adding nodes and returns false as soon as one
            // key is missing.
            var index = path.IndexOf("/");
            if (index >= 0)
            {
                key = path.Substring(0, index);
            }
            var config = Items.Find(x => x.Key == key);
            if (config != null)
            {
                if (index >= 0)
                {
                    path = path.Substring(index + 1);
                    return config.HasItem(path);
                }
                return true;
            }
            return false;
        }
    }
}
