/*
 * Loads, edits and saves a tree of keyed configuration items kept as XML under an ApiImpConfig
 * root. Paths are slash-separated keys: HasItem walks them without side effects, while the
 * indexers and SetItem add any key they miss, so GetItem checks with HasItem before walking.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace QUABERIX.Component.Alpha.Common
{
    [XmlRoot("ApiImpConfig")]
    public class AlphaConfig
    {
        [XmlElement("Configs")]
        public List<AlphaConfigItem> Configs { get; set; }

        public AlphaConfig()
        {
            Configs = new List<AlphaConfigItem>();
        }
        public static AlphaConfig Open(string path)
        {
            // A missing file is not an error: the caller gets an empty configuration.
            if (!File.Exists(path))
            {
                return new AlphaConfig();
            }
            try
            {
                var xmlDoc = new XmlDocument();
                // Clearing the resolver keeps the load from fetching external DTDs or entities.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(path);
                XmlSerializer xmlSer = new XmlSerializer(typeof(AlphaConfig));
                using (MemoryStream memory = new MemoryStream(Encoding.UTF8.GetBytes(xmlDoc.InnerXml)))
                {
                    return xmlSer.Deserialize(memory) as AlphaConfig;
                }
            }
            catch
            {
                // Any load or deserialization failure, including a wrong root element, surfaces as
                // this one exception carrying the path; the original exception is dropped.
                throw new InvalidDataException(string.Format("系统配置文件解析出错,请检查！\r\n路径：{0}", path));
            }
        }
        public void Save(string path)
        {
            var xmlSer = new XmlSerializer(typeof(AlphaConfig));
            using (var sw = new StreamWriter(path))
            {
                xmlSer.Serialize(sw, this);
            }
        }
        public AlphaConfigItem this[string key]
        {
            get
            {
                // Lookup returns the first item with this key; when none exists a new empty item
                // is appended, so even a read through the indexer changes the tree.
                var config = Configs.Find(x => x.Key == key);
                if (config == null)
                {
                    config = new AlphaConfigItem { Key = key };
                    Configs.Add(config);
                }
                return config;
            }
        }
        public bool HasItem(string path)
        {
            var key = path;
            // Only the first segment is matched here and the rest goes to the item's own HasItem,
            // e.g. "db/conn" checks key "db" then child "conn".
            var index = path.IndexOf("/");
            if (index >= 0)
            {
                key = path.Substring(0, index);
            }
            var config = Configs.Find(x => x.Key == key);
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
        public AlphaConfigItem GetItem(string path)
        {
            if (HasItem(path))
            {
                var keys = path.Split(new[] { '/' });
                var config = this[keys[0]];
                for (int i = 1; i < keys.Length; i++)
                {
                    config = config[keys[i]];
                }
                return config;
            }
            return null;
        }
        public void SetItem(string path, object value)
        {
            var keys = path.Split(new[] { '/' });
            var config = this[keys[0]];
            for (int i = 1; i < keys.Length; i++)
            {
                config = config[keys[i]];
            }
            // Missing segments along the path were created by the indexers; value must not be null
            // because ToString is called on it.
            config.Value = value.ToString();
        }
    }
}
