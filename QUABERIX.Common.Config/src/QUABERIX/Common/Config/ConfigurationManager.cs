/*
 * Registers at most one configuration provider per type and hands it back on request, keyed by the
 * string form of that type's GUID. A provider must be registered with
 * InitializeConfigurationProvider before any lookup returns it, and lookups for unregistered types
 * return null.
 */
using QUABERIX.Common.Config.Implement;
using QUABERIX.Common.Config.Interface;
using System;
using System.Collections.Generic;

namespace QUABERIX.Common.Config
{
    public class ConfigurationManager
    {
        private readonly Dictionary<string, IConfigurationProvider> _configurationProviders;

        public ConfigurationManager()
        {
            _configurationProviders = new Dictionary<string, IConfigurationProvider>();
        }

        /// <summary>
        /// T is unconstrained here, but only a T derived from AbstractConfigurationType can be read
        /// back through GetConfigurationProvider; registering the same T twice throws
        /// InvalidOperationException.
        /// </summary>
        public void InitializeConfigurationProvider<T>(IConfigurationProvider configurationProvider)
        {
            var configurationTypeGuid = typeof(T).GUID.ToString();
            if (_configurationProviders.ContainsKey(configurationTypeGuid))
            {
                throw new InvalidOperationException($"{configurationTypeGuid}配置已存在");
            }
            _configurationProviders.Add(configurationTypeGuid, configurationProvider);
        }

        public IConfigurationProvider GetConfigurationProvider<T>()
            where T : AbstractConfigurationType
        {
            var configurationTypeGuid = typeof(T).GUID.ToString();
            if (_configurationProviders.ContainsKey(configurationTypeGuid))
            {
                return _configurationProviders[configurationTypeGuid];
            }
            return null;
        }

        /// <summary>
        /// Returns what was registered as
        /// InitializeConfigurationProvider&lt;DefaultConfigurationType&gt;, or null.
        /// </summary>
        public IConfigurationProvider GetDefaultConfigurationProvider()
        {
            string configurationTypeGuid = typeof(DefaultConfigurationType).GUID.ToString();
            if (_configurationProviders.ContainsKey(configurationTypeGuid))
            {
                return _configurationProviders[configurationTypeGuid];
            }
            return null;
        }
    }
}
