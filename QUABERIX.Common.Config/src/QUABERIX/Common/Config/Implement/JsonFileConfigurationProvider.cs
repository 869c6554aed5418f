/*
 * Stores configuration as one JSON object on disk whose top-level keys map to JSON objects, held
 * in memory as a dictionary of JObject. Initialize loads the file into that dictionary, GetConfig
 * converts one entry to T, and every SetConfig rewrites the whole file from the dictionary.
 * Encrypt and Decrypt pass a value and this provider's Base64 key to the shared DesCipher.
 */
using Encryption;
using QUABERIX.Common.Config.Interface;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace QUABERIX.Common.Config.Implement
{
    public class JsonFileConfigurationProvider : IConfigurationProvider
    {
        private string _filePath;
        public string FilePath { get => _filePath; set => _filePath = value; }
        private Dictionary<string, JObject> _config;
        /// <summary>
        /// Call before GetConfig; if the file is missing, _config keeps its previous value, which
        /// is null on a new provider, so lookups return default.
        /// </summary>
        public void Initialize()
        {
            try
            {
                if (File.Exists(_filePath))
                {
                    using (FileStream fs = new FileStream(_filePath, FileMode.Open))
                    {
                        // 创建 StreamReader 对象
                        using (StreamReader sr = new StreamReader(fs))
                        {
                            string line = sr.ReadToEnd();
                            // The file must hold a JSON object whose values are all objects, e.g.
                            // {"db":{"Host":"h"}}; a string or number value makes deserialization
                            // throw.
                            _config = Deserialize<Dictionary<string, JObject>>(line);
                        }
                    }
                }
            }
            catch (FileNotFoundException ex)
            {
                throw ex;
            }
        }

        private string _configurationSection;
        public string ConfigurationSection { get => _configurationSection; set => _configurationSection = value; }

        private string _encryptionKey;

        public string EncryptionKey { get => _encryptionKey; set => _encryptionKey = value; }

        public void Decrypt(string value)
        {
            DesCipher.Instance.Decrypt(value, _encryptionKey);
        }

        public void Encrypt(string value)
        {
            DesCipher.Instance.Encrypt(value, _encryptionKey);
        }

        public T GetConfig<T>(string key)
        {
            if (_config == null || !_config.ContainsKey(key))
            {
                return default;
            }
            return _config[key].ToObject<T>();
        }

        public void SetConfig<T>(string key, T value)
        {
            // value must serialize to a JSON object, such as an instance of a class; a string or
            // number makes FromObject throw before anything changes.
            var jObject = JObject.FromObject(value);
            if (_config == null)
            {
                _config = new Dictionary<string, JObject>();
                _config.Add(key, jObject);
            }
            else if (_config.ContainsKey(key))
            {
                _config[key] = jObject;
            }
            else
            {
                _config.Add(key, jObject);
            }
            var xmlString = Serialize(_config);
            try
            {
                // Overwrites the file with all entries, not just this key; the target directory
                // must already exist.
                File.WriteAllText(FilePath, xmlString, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public bool IsConfigExist(string key)
        {
            return _config != null && _config.ContainsKey(key);
        }

        public string Serialize<T>(T json)
        {
            return JsonConvert.SerializeObject(json);
        }
        public T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public JsonFileConfigurationProvider()
        {
            _filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "AppConfigurations",
                "Resources",
                "ApplicationConfigurations.json");
            // Default key used by Encrypt and Decrypt unless EncryptionKey is set.
            _encryptionKey = "szo8kyHzBss=";
        }
    }
}
