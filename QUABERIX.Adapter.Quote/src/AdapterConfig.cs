using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using QUABERIX.Common.Models;

namespace QUABERIX.Adapter.Quote
{
    /// <summary>
    /// 行情适配器配置：路由选中的适配器及其服务器列表，保存在 XML 文件里。
    /// </summary>
    [XmlRoot("AdapterConfig")]
    public class AdapterConfig
    {
        public AdapterConfig()
        {
            GlobalSettings = new GlobalSettings();
            QuoteAdapters = new List<Adapter>();
        }

        public GlobalSettings GlobalSettings { get; set; }

        [XmlArrayItem("Adapter")]
        public List<Adapter> QuoteAdapters { get; set; }

        /// <summary>读取配置文件；相对路径按程序目录解析。</summary>
        public static AdapterConfig Load(string path)
        {
            return Deserilize(path, false);
        }

        /// <summary>读取配置文件；reset 为真时把各服务器的状态重置为待连接。</summary>
        public static AdapterConfig Deserilize(string path, bool reset)
        {
            if (!Path.IsPathRooted(path))
            {
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            }
            AdapterConfig config;
            using (var stream = File.OpenRead(path))
            {
                config = (AdapterConfig)new XmlSerializer(typeof(AdapterConfig)).Deserialize(stream);
            }
            if (reset)
            {
                foreach (var adapter in config.QuoteAdapters)
                {
                    foreach (var server in adapter.Servers)
                    {
                        server.ServerStatus = SessionStatus.Connecting;
                    }
                }
            }
            return config;
        }

        /// <summary>路由启用的适配器；没有启用的路由时取第一个。</summary>
        public Adapter GetCurrentAdapter()
        {
            var router = GlobalSettings.Routers.Find(r => r.RouterEnabled);
            var adapter = router == null ? null : QuoteAdapters.Find(a => a.AdapterId == router.AdapterId);
            return adapter ?? (QuoteAdapters.Count > 0 ? QuoteAdapters[0] : null);
        }
    }

    public class GlobalSettings
    {
        public GlobalSettings()
        {
            Routers = new List<Router>();
        }

        [XmlArrayItem("Router")]
        public List<Router> Routers { get; set; }
    }

    public class Router
    {
        [XmlAttribute]
        public int AdapterId { get; set; }

        [XmlAttribute]
        public bool RouterEnabled { get; set; }
    }

    /// <summary>
    /// 一个行情适配器及其服务器。
    /// </summary>
    public class Adapter
    {
        public Adapter()
        {
            Servers = new List<Server>();
        }

        [XmlAttribute]
        public int AdapterId { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlArrayItem("Server")]
        public List<Server> Servers { get; set; }
    }

    /// <summary>
    /// 一台行情服务器的连接配置。
    /// </summary>
    public class Server
    {
        public Server()
        {
            BackupConnects = new List<BackupConnect>();
            ServerStatus = SessionStatus.Connecting;
        }

        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public string Ip { get; set; }
        [XmlAttribute]
        public int Port { get; set; }
        [XmlAttribute]
        public string AppKey { get; set; }
        [XmlAttribute]
        public string AppSecret { get; set; }
        [XmlAttribute]
        public string User { get; set; }
        [XmlAttribute]
        public string Password { get; set; }
        [XmlAttribute]
        public AdapterProtocolType AdapterProtocol { get; set; }
        [XmlAttribute]
        public QuoteLevel QuoteLevel { get; set; }
        [XmlAttribute]
        public SessionStatus ServerStatus { get; set; }

        [XmlArrayItem("Connect")]
        public List<BackupConnect> BackupConnects { get; set; }
    }

    public class BackupConnect
    {
        [XmlAttribute]
        public string IP { get; set; }
        [XmlAttribute]
        public int Port { get; set; }
    }

    /// <summary>
    /// 服务器所用的协议。
    /// </summary>
    public enum AdapterProtocolType
    {
        H5 = 0,
        Level2_Admin = 1,
        Level2_ADaS = 2
    }
}
