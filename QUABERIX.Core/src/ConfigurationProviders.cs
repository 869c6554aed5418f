using QUABERIX.Common.Config;
using QUABERIX.Common.Config.Implement;
using System.IO;
using System.Runtime.InteropServices;

namespace QUABERIX.Core
{
    /// <summary>
    /// 组件配置的类别（配置管理按类型的 GUID 区分类别，故给出固定 GUID）
    /// </summary>
    [Guid("6A0C2F8E-3B1D-4C5E-9F7A-2D4B6E8C0A11")]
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
    [Guid("B7E1D3C5-4A2F-4E6B-8D9C-1F3A5B7D9E22")]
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
