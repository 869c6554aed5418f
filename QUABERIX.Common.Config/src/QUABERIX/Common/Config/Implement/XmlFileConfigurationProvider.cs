/*
 * Stores configuration as an XML list of XmlConfigItem entries, each holding a key and a CDATA
 * section that itself contains the XML serialization of the stored value. Initialize builds a
 * dictionary from the file, GetConfig deserializes one entry's text to T, and SetConfig updates
 * the dictionary and rewrites the whole file. Initialize must run first, since GetConfig and
 * SetConfig read _config without a null check.
 */
using Encryption;
using QUABERIX.Common.Config;
using QUABERIX.Common.Config.Interface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace QUABERIX.Common.Config.Implement
{
    public class XmlFileConfigurationProvider : IConfigurationProvider
    {
        private string _filePath;
        public string FilePath { get => _filePath; set => _filePath = value; }
        private Dictionary<string, XmlConfigItem> _config;
        public void Initialize()
        {
            try
            {
                var directoryName = Path.GetDirectoryName(FilePath);
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
                if (!File.Exists(FilePath))
                {
                    // Creates an empty file so the read below succeeds; an empty file then falls
                    // through to the catch.
                    using (File.Create(FilePath)) { }
                }
                var xmlString = File.ReadAllText(FilePath);
                // A key seen twice or an unreadable file makes this throw; e.g. an empty file
                // deserializes to null, ToDictionary throws on it, and the catch leaves an empty
                // dictionary.
                _config = Deserialize<List<XmlConfigItem>>(xmlString).ToDictionary(o => o.Key);
            }
            catch (Exception)
            {
                // Keeps entries from an earlier successful Initialize rather than clearing them.
                if (_config == null)
                {
                    _config = new Dictionary<string, XmlConfigItem>();
                }
            }
        }

        private string _configurationSection;
        public string ConfigurationSection { get => _configurationSection; set => _configurationSection = value; }

        private string _encryptionKey;

        public string EncryptionKey { get => _encryptionKey; set => _encryptionKey = value; }

        public void Decrypt(string value)
        {
            DesCipher.Instance.Decrypt(value, EncryptionKey);
        }

        public void Encrypt(string value)
        {
            DesCipher.Instance.Encrypt(value, EncryptionKey);
        }

        public T GetConfig<T>(string key)
        {
            if (!_config.ContainsKey(key))
            {
                return default;
            }
            // Stored text that does not deserialize as T yields default rather than an exception.
            return Deserialize<T>(_config[key].StringValue);
        }

        public void SetConfig<T>(string key, T value)
        {
            if (_config.ContainsKey(key))
            {
                var item = _config[key];
                if (item == null)
                {
                    item = new XmlConfigItem();
                    item.Key = key;
                }
                item.StringValue = Serialize(value);
            }
            else
            {
                var xmlConfigItem = new XmlConfigItem
                {
                    Key = key,
                    StringValue = Serialize(value),
                };
                _config.Add(key, xmlConfigItem);
            }
            var xmlItems = _config.Values.ToList();
            // Rewrites the file with every entry in dictionary order, in the list form Initialize
            // reads back.
            File.WriteAllText(FilePath, Serialize(xmlItems), Encoding.UTF8);
        }

        public bool IsConfigExist(string key)
        {
            // Returns false instead of throwing when Initialize has not run.
            return _config?.ContainsKey(key) ?? false;
        }

        public string Serialize<T>(T xml)
        {
            return XmlFileSerializerHelper.Serialize(xml);
        }

        public T Deserialize<T>(string xml)
        {
            return XmlFileSerializerHelper.Deserialize<T>(xml);
        }

        public XmlFileConfigurationProvider()
        {
            _filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "AppConfigurations",
                "Resources",
                "ApplicationConfigurations.config");
            _encryptionKey = "szo8kyHzBss=";
        }
    }
}
