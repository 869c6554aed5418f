using QUABERIX.Common.Config;
using QUABERIX.Common.Config.Implement;
using System.IO;

namespace QUABERIX.Core
{
    /// <summary>
    /// 组件配置的类别
    /// </summary>
    public class ComponentConfigurationType : AbstractConfigurationType
    {
        public ComponentConfigurationType()
        {
            ConfigurationType = "componentConfig";
        }
    }

    /// <summary>
    /// 插件配置的类别
    /// </summary>
    public class PluginConfigurationType : AbstractConfigurationType
    {
        public PluginConfigurationType()
        {
            ConfigurationType = "pluginConfig";
        }
    }

    /// <summary>
    /// 组件配置：配置目录下 ComponentConfig.xml 中的键值，创建时载入
    /// </summary>
    public class ComponentFileConfigurationProvider : XmlFileConfigurationProvider
    {
        public ComponentFileConfigurationProvider(string configPath)
        {
            FilePath = Path.Combine(configPath, "ComponentConfig.xml");
            Initialize();
        }
    }

    /// <summary>
    /// 插件配置：设置 ConfigPath 时载入该文件中的键值
    /// </summary>
    public class PluginConfigurationProvider : XmlFileConfigurationProvider
    {
        public string ConfigPath
        {
            get { return FilePath; }
            set
            {
                FilePath = value;
                Initialize();
            }
        }
    }
}
