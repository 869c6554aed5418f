using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Xml.Serialization;
using System.Collections.Generic;
using Bribebex.License;
using System.Runtime.CompilerServices;

namespace Bribebex.Core
{
    /// <summary>
    /// Root of the settings file; each module is a top-level keyed item, and items nest by key to
    /// form slash-separated paths.
    /// </summary>
    [XmlRoot("config")]
    public class Config
    {
        /// <summary>
        /// Gets or sets the modules.
        /// </summary>
        [XmlElement("module")]
        public List<ConfigItem> Modules{[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Bribebex.Core.Config"/> class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Config()
        {
            this.Modules=new List<ConfigItem>();
        }
        /// <summary>
        /// Open the specified configuration XML file.
        /// </summary>
        /// <returns>Configuration file.</returns>
        /// <param name="path">Configuration file path.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Config Open(string path)
        {
            // A missing file yields an empty configuration instead of an error, so callers can
            // open and then save a new file.
            if (!File.Exists(path))
            {
                return new Config();
            }
            try
            {
                XmlDocument xdoc = new XmlDocument();
                // Without a resolver, the loaded document does not fetch external DTDs or
                // entities.
                xdoc.XmlResolver = null;
                xdoc.Load(path);
                // A root element with this name marks the stored encrypted form, which is
                // decrypted into the plain document before deserializing.
                if (xdoc.DocumentElement.Name == "kcujnatBar")
                {
                    xdoc = LicenseHelper.AESDecryptSystemConfig(xdoc);
                }
                XmlSerializer serializer = new XmlSerializer(typeof(Config));
                // Deserializes from the document's XML text encoded as UTF-8, so the plain and
                // decrypted forms go through the same path.
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xdoc.InnerXml)))
                {
                    return serializer.Deserialize(stream) as Config;
                }
            }
            catch
            {
                // Any failure while loading, decrypting or deserializing is reported as one
                // InvalidDataException naming the path; the original exception is not kept.
                throw new InvalidDataException($"路径 {path} 指向的配置文件格式无效或已损坏.");
            }
        }
        /// <summary>
        /// Save the specified configuration XML file.
        /// </summary>
        /// <param name="path">Path.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(string path)
        {
            // Creates the parent folder first, where the path names one, so saving to a path that
            // does not yet exist does not fail.
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            XmlSerializer serializer = new XmlSerializer(typeof(Config));
            // StreamWriter replaces any file at the path with the plain serialized form; this
            // method does not write the encrypted form.
            using (StreamWriter sw = new StreamWriter(path))
            {
                serializer.Serialize(sw, this);
            }
        }
        /// <summary>
        /// Ges the <see cref="T:Bribebex.Core.ConfigItem"/> according to key.
        /// </summary>
        /// <param name="key">Key.</param>
        public ConfigItem this[string key]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Reading a missing key adds an empty item with that key, so the indexer always
                // returns an item and also changes Modules.
                ConfigItem configItem = this.Modules.Find(x => x.Key == key);
                if (configItem == null)
                {
                    configItem = new ConfigItem
                    {
                        Key = key,
                    };
                    this.Modules.Add(configItem);
                }
                return configItem;
            }
        }
        /// <summary>
        /// Determine whether config item has specified path.
        /// </summary>
        /// <returns><c>true</c>, if item was has, <c>false</c> otherwise.</returns>
        /// <param name="path">Path.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasItem(string path)
        {
            string key = path;
            // A path such as "a/b/c" looks up module "a" and then checks "b/c" among its items;
            // unlike the indexer it adds nothing.
            var sep = path.IndexOf("/");
            if (sep >= 0)
            {
                key = path.Substring(0, sep);
            }
            var item = this.Modules.Find(x => x.Key == key);
            if (item != null)
            {
                if (sep >= 0)
                {
                    path = path.Substring(sep + 1);
                    return item.HasItem(path);
                }
                else
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Gets the item.
        /// </summary>
        /// <returns>The item.</returns>
        /// <param name="path">Path.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ConfigItem GetItem(string path)
        {
            // Checks the path first because walking the indexers would create every missing level;
            // a missing path returns null and leaves the tree unchanged.
            if (this.HasItem(path))
            {
                var array = path.Split(new char[] { '/' });
                var item = this[array[0]];
                for (var i = 1; i < array.Length; i++)
                {
                    item = item[array[i]];
                }
                return item;
            }
            return null;
        }
        /// <summary>
        /// Sets the item.
        /// </summary>
        /// <returns>The item.</returns>
        /// <param name="path">Path.</param>
        /// <param name="value">Value.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ConfigItem SetItem(string path, object value)
        {
            // Every missing level on the path is created, so setting "a/b" on an empty
            // configuration adds module "a" holding item "b".
            var array = path.Split(new char[] { '/' });
            var item = this[array[0]];
            for (var i = 1; i < array.Length; i++)
            {
                item = item[array[i]];
            }
            // A null value is stored as a null Value, not as an empty string.
            item.Value = value?.ToString();
            return item;
        }
        /// <summary>
        /// Sets the config item.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="configItem">Config item.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetConfigItem(string path, ConfigItem configItem)
        {
            if (configItem == null)
            {
                return;
            }
            var item = this.SetItem(path, configItem.Value);
            // Attributes are merged by name, so attributes already on the target that the source
            // lacks are kept.
            foreach (var attribute in configItem.Attributes)
            {
                item.SetAttribute(attribute.Name, attribute.Value);
            }
            // Items on the target are cleared before the copy; keyed children are then rebuilt by
            // recursing on their path and unkeyed ones are added as given.
            item.Items.Clear();
            foreach (var childItem in configItem.Items)
            {
                if (!string.IsNullOrEmpty(childItem.Key))
                {
                    var p = $"{path}/{childItem.Key}";
                    this.SetConfigItem(p, childItem);
                }
                else
                {
                    item.Items.Add(childItem);
                }
            }
        }
    }
    public class ConfigItem
    {
        /// <summary>
        /// Setting that turns on the manual auction-flag page of the settings window.
        /// </summary>
        public const string SettingAutoSelectMalowbuySellOrder = "AutoSelectMalowbuySellOrder";

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        [XmlAttribute("key")]
        public string Key { [MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set; }
        /// <summary>
        /// Gets or sets the right key.
        /// </summary>
        [XmlAttribute("rightkey")]
        public string RightKey { [MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set; }
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [XmlAttribute("value")]
        public string Value { [MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [XmlAttribute("name")]
        public string Name { [MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set; }
        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        [XmlElement("item")]
        public List<ConfigItem> Items { [MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set; }
        /// <summary>
        /// Gets or sets the attributes.
        /// </summary>
        [XmlAnyAttribute]
        public List<XmlAttribute> Attributes { [MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Bribebex.Core.ConfigItem"/> class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ConfigItem()
        {
            this.Items = new List<ConfigItem>();
            this.Attributes = new List<XmlAttribute>();
        }
        /// <summary>
        /// Gets the attribute.
        /// </summary>
        /// <returns>The attribute.</returns>
        /// <param name="name">Name.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAttribute(string name)
        {
            var attribute = this.Attributes.Find(x => x.Name == name);
            if (attribute != null)
            {
                return attribute.Value;
            }
            return null;
        }
        /// <summary>
        /// Sets the attribute.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="value">Value.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetAttribute(string name, string value)
        {
            var attribute = this.Attributes.Find(x => x.Name == name);
            if (attribute != null)
            {
                attribute.Value = value;
            }
            else
            {
                // A document is created only to make the attribute, since XmlAttribute has no
                // public standalone constructor.
                var xdoc = new XmlDocument();
                attribute = xdoc.CreateAttribute(name);
                attribute.Value = value;
                this.Attributes.Add(attribute);
            }
        }
        /// <summary>
        /// Gets the <see cref="T:Bribebex.Core.ConfigItem"/> according to key.
        /// </summary>
        /// <param name="key">Key.</param>
        public ConfigItem this[string key]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // As in Config, reading a missing key adds an empty child, so the lookup also
                // changes Items.
                ConfigItem configItem = this.Items.Find(x => x.Key == key);
                if (configItem == null)
                {
                    configItem = new ConfigItem
                    {
                        Key = key,
                    };
                    this.Items.Add(configItem);
                }
                return configItem;
            }
        }
        /// <summary>
        /// Determine whether item has specified path.
        /// </summary>
        /// <returns><c>true</c>, if item was has, <c>false</c> otherwise.</returns>
        /// <param name="path">Path.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasItem(string path)
        {
            string key = path;
            var sep = path.IndexOf("/");
            if (sep >= 0)
            {
                key = path.Substring(0, sep);
            }
            var item = this.Items.Find(x => x.Key == key);
            if (item != null)
            {
                if (sep >= 0)
                {
                    path = path.Substring(sep + 1);
                    return item.HasItem(path);
                }
                else
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Gets the item.
        /// </summary>
        /// <returns>The item.</returns>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ConfigItem GetItem(string key, string value)
        {
            // The literal "Key" compares against the Key property; any other name compares against
            // an attribute, and a missing attribute matches a null value.
            if ("Key" == key)
            {
                if (this.Key == value)
                {
                    return this;
                }
            }
            else if (this.GetAttribute(key) == value)
            {
                return this;
            }
            // Depth-first search: this item is tested before its children, and the first match in
            // list order is returned.
            foreach (var x in this.Items)
            {
                var e = x.GetItem(key, value);
                if (e != null)
                {
                    return e;
                }
            }
            return null;
        }
    }
}
