using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using QUABERIX.Common.Models;

namespace QUABERIX.Component.Quote
{
    /// <summary>
    /// 用户级的行情上下文：自选股管理
    /// </summary>
    public static class UserContext
    {
        private static readonly IndividualManager _individualManager = new IndividualManager();

        public static IndividualManager IndividualManager
        {
            get { return _individualManager; }
        }
    }

    /// <summary>
    /// 自选股配置文件及其架构文件的路径
    /// </summary>
    public class IndividualConfigurationProvider
    {
        public IndividualConfigurationProvider(string xmlPath, string xsdPath)
        {
            XmlPath = xmlPath;
            XsdPath = xsdPath;
        }

        public string XmlPath { get; private set; }

        public string XsdPath { get; private set; }
    }

    /// <summary>
    /// 自选股分组：从配置文件读入各组（Title 为组名，QuoteCodes 为以逗号分隔的“代码.市场”）
    /// </summary>
    public class IndividualManager
    {
        private readonly List<KeyValuePair<string, List<QuoteCode>>> _groups = new List<KeyValuePair<string, List<QuoteCode>>>();

        public IndividualConfigurationProvider ConfigurationProvider { get; private set; }

        public string XmlPath { get; private set; }

        public string XsdPath { get; private set; }

        public void Initialize(IndividualConfigurationProvider provider, string xmlPath, string xsdPath)
        {
            ConfigurationProvider = provider;
            XmlPath = xmlPath;
            XsdPath = xsdPath;
            if (File.Exists(xmlPath))
            {
                LoadData(xmlPath);
            }
        }

        /// <summary>读入自选股文件，替换已有的分组</summary>
        public void LoadData(string path)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            lock (_groups)
            {
                _groups.Clear();
                foreach (XmlElement item in doc.DocumentElement.ChildNodes.OfType<XmlElement>().Where(e => e.HasAttribute("Title")))
                {
                    var codes = item.GetAttribute("QuoteCodes").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(c => c.Trim().Split(new[] { '.' }, 2))
                        .Select(p => new QuoteCode(p[0], p.Length > 1 ? p[1] : string.Empty)).ToList();
                    _groups.Add(new KeyValuePair<string, List<QuoteCode>>(item.GetAttribute("Title"), codes));
                }
            }
        }

        public List<string> GetIndividualGroup()
        {
            lock (_groups)
            {
                return _groups.Select(g => g.Key).ToList();
            }
        }

        /// <summary>一组的自选股；组名为空时取第一组</summary>
        public List<QuoteCode> GetIndividualStock(string groupName)
        {
            lock (_groups)
            {
                var group = string.IsNullOrEmpty(groupName) ? _groups.FirstOrDefault() : _groups.FirstOrDefault(g => g.Key == groupName);
                return group.Value == null ? new List<QuoteCode>() : group.Value.ToList();
            }
        }
    }

    /// <summary>
    /// 板块菜单的操作入口
    /// </summary>
    public static class UserMarketMenuOper
    {
        private static readonly UserMarketMenu _userMarketMenu = new UserMarketMenu();

        public static UserMarketMenu UserMarketMenu
        {
            get { return _userMarketMenu; }
        }
    }

    /// <summary>
    /// 板块菜单：记下市场大类表文件
    /// </summary>
    public class UserMarketMenu
    {
        public string MarketClassificationFilePath { get; private set; }

        public void SetMarketClassificationFilePath(string path)
        {
            MarketClassificationFilePath = path;
        }
    }

    /// <summary>
    /// 常用指标数据文件
    /// </summary>
    public static class CommonIndexDataXMLService
    {
        public static string XMLPath { get; private set; }

        public static void SetXMLPath(string path)
        {
            XMLPath = path;
        }
    }
}
