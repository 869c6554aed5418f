using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;

namespace QUABERIX.Component.Quote
{
    /// <summary>
    /// 用户级的行情上下文：自选股管理
    /// </summary>
    public static partial class UserContext
    {
        private static readonly IndividualManager _individualManager = new IndividualManager();

        private static readonly QuoteListProvider _currentQuoteListProvider = new QuoteListProvider();

        public static IndividualManager IndividualManager
        {
            get { return _individualManager; }
        }

        /// <summary>当前行情列表：按列表翻到上一只、下一只</summary>
        public static QuoteListProvider CurrentQuoteListProvider
        {
            get { return _currentQuoteListProvider; }
        }
    }

    /// <summary>
    /// 行情列表的翻页：未给列表时用当前列表，到头后从另一端接着翻
    /// </summary>
    public class QuoteListProvider
    {
        public List<QuoteCode> CurrentList { get; set; }

        public QuoteCode Next(QuoteCode code, List<QuoteCode> list)
        {
            return Step(code, list, 1);
        }

        public QuoteCode Previous(QuoteCode code, List<QuoteCode> list)
        {
            return Step(code, list, -1);
        }

        private QuoteCode Step(QuoteCode code, List<QuoteCode> list, int step)
        {
            list = list ?? CurrentList;
            if (list == null || list.Count == 0)
            {
                return null;
            }
            int index = code == null ? -1 : list.FindIndex(c => IndividualManager.SameCode(c, code.ProdCode, code.MarketCode));
            if (index < 0)
            {
                return list[0];
            }
            return list[(index + step + list.Count) % list.Count];
        }
    }

    /// <summary>添加自选股的位置</summary>
    public enum IndividualAddMode
    {
        AddToTopList,
        AddToButtomList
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
    public partial class IndividualManager
    {
        private readonly List<KeyValuePair<string, List<QuoteCode>>> _groups = new List<KeyValuePair<string, List<QuoteCode>>>();
        private XmlDocument _document;
        private string _dataPath;
        private IndividualAddMode _addMode = IndividualAddMode.AddToTopList;

        /// <summary>组名、加入的代码</summary>
        public event Action<string, List<QuoteCode>> OnAddIndividualStock;

        /// <summary>组名、移除的代码</summary>
        public event Action<string, List<QuoteCode>> OnRemoveIndividualStock;

        /// <summary>组名、方向（0 为移到最前）、移动的代码</summary>
        public event Action<string, int, List<QuoteCode>> OnMoveIndividualStock;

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
                _document = doc;
                _dataPath = path;
                _groups.Clear();
                foreach (XmlElement item in doc.DocumentElement.ChildNodes.OfType<XmlElement>().Where(e => e.HasAttribute("Title")))
                {
                    var codes = item.GetAttribute("QuoteCodes").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(c => c.Trim().Split(new[] { '.' }, 2))
                        .Select(p => WithMic(new QuoteCode(p[0], p.Length > 1 ? p[1] : string.Empty))).ToList();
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

        public void SetIndividualAddMode(IndividualAddMode mode)
        {
            _addMode = mode;
        }

        public bool ExistIndividualStock(string prodCode, string marketCode, string groupName)
        {
            return GetIndividualStock(groupName).Any(c => SameCode(c, prodCode, marketCode));
        }

        public void AddIndividualStock(string prodCode, string marketCode, string groupName)
        {
            AddIndividualStock(new List<QuoteCode> { new QuoteCode(prodCode, marketCode) }, groupName);
        }

        /// <summary>加入组中还没有的代码，按添加方式放在最前或最后；组不存在时新建</summary>
        public void AddIndividualStock(List<QuoteCode> codes, string groupName)
        {
            List<QuoteCode> added;
            lock (_groups)
            {
                var group = Group(groupName, true);
                added = codes.Where(c => c != null && !group.Any(g => SameCode(g, c.ProdCode, c.MarketCode)))
                    .GroupBy(c => c.ProdCode + "." + c.MarketCode).Select(g => WithMic(g.First())).ToList();
                if (_addMode == IndividualAddMode.AddToButtomList)
                {
                    group.AddRange(added);
                }
                else
                {
                    group.InsertRange(0, added);
                }
                Save();
            }
            OnAddIndividualStock?.Invoke(groupName, added);
        }

        public void RemoveIndividualStock(string prodCode, string marketCode, string groupName)
        {
            RemoveIndividualStock(new List<QuoteCode> { new QuoteCode(prodCode, marketCode) }, groupName);
        }

        public void RemoveIndividualStock(List<QuoteCode> codes, string groupName)
        {
            List<QuoteCode> removed;
            lock (_groups)
            {
                var group = Group(groupName, false) ?? new List<QuoteCode>();
                removed = group.Where(g => codes.Any(c => c != null && SameCode(g, c.ProdCode, c.MarketCode))).ToList();
                group.RemoveAll(removed.Contains);
                Save();
            }
            OnRemoveIndividualStock?.Invoke(groupName, removed);
        }

        /// <summary>把代码移到组的最前（方向 0）或最后（其他方向）</summary>
        public void MoveIndividualStock(List<QuoteCode> codes, int direction, string groupName)
        {
            List<QuoteCode> moved;
            lock (_groups)
            {
                var group = Group(groupName, false) ?? new List<QuoteCode>();
                moved = group.Where(g => codes.Any(c => c != null && SameCode(g, c.ProdCode, c.MarketCode))).ToList();
                group.RemoveAll(moved.Contains);
                if (direction == 0)
                {
                    group.InsertRange(0, moved);
                }
                else
                {
                    group.AddRange(moved);
                }
                Save();
            }
            OnMoveIndividualStock?.Invoke(groupName, direction, moved);
        }

        /// <summary>代码带上行情适配器给它的交易所（Mic）：适配器认作的市场（QuaberixQuoteAdapter.Resolve），到“@”为止</summary>
        private static QuoteCode WithMic(QuoteCode code)
        {
            if (string.IsNullOrEmpty(code.Mic))
            {
                code.Mic = (((QuaberixQuoteAdapter)QuaberixContext.QuoteAdapter).Resolve(code.ProdCode, code.MarketCode).MarketCode ?? string.Empty).Split('@')[0];
            }
            return code;
        }

        internal static bool SameCode(QuoteCode code, string prodCode, string marketCode)
        {
            return code.ProdCode == prodCode && string.Equals(code.MarketCode, marketCode, StringComparison.OrdinalIgnoreCase);
        }

        private List<QuoteCode> Group(string groupName, bool create)
        {
            var group = string.IsNullOrEmpty(groupName) ? _groups.FirstOrDefault() : _groups.FirstOrDefault(g => g.Key == groupName);
            if (group.Value == null && create)
            {
                group = new KeyValuePair<string, List<QuoteCode>>(string.IsNullOrEmpty(groupName) ? "自选股" : groupName, new List<QuoteCode>());
                _groups.Add(group);
            }
            return group.Value;
        }

        /// <summary>各组写回读入的文件：更新同名组的 QuoteCodes，新组加在末尾</summary>
        private void Save()
        {
            if (_document == null || _dataPath == null)
            {
                return;
            }
            foreach (var group in _groups)
            {
                var item = _document.DocumentElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.GetAttribute("Title") == group.Key);
                if (item == null)
                {
                    item = _document.CreateElement("Alias");
                    item.SetAttribute("Title", group.Key);
                    item.SetAttribute("DataType", "CODELIST");
                    _document.DocumentElement.AppendChild(item);
                }
                item.SetAttribute("QuoteCodes", string.Join(",", group.Value.Select(c => c.ProdCode + "." + c.MarketCode)));
            }
            _document.Save(_dataPath);
        }

        // The my-stock group and the group operations that 031's quote list (OptionalStockViewModel)
        // uses: the my-stock group is the first group, and a group that is added, removed or renamed is
        // written back to the file and announced.
        /// <summary>组名</summary>
        public event Action<string> OnAddIndividualGroup;

        /// <summary>组名</summary>
        public event Action<string> OnRemoveIndividualGroup;

        /// <summary>旧组名、新组名</summary>
        public event Action<string, string> OnRenameIndividualGroup;

        /// <summary>自选股组：第一组；还没有组时为新建第一组时用的名字</summary>
        public string IndividualStockName
        {
            get { return GetIndividualGroup().FirstOrDefault() ?? "自选股"; }
        }

        public List<QuoteCode> GetIndividualStock()
        {
            return GetIndividualStock(IndividualStockName);
        }

        public void AddIndividualStock(string prodCode, string marketCode)
        {
            AddIndividualStock(prodCode, marketCode, IndividualStockName);
        }

        /// <summary>新建一个空组；名字为空或已有时不建</summary>
        public bool AddIndividualGroup(string name)
        {
            lock (_groups)
            {
                if (string.IsNullOrWhiteSpace(name) || _groups.Any(g => g.Key == name)) return false;
                _groups.Add(new KeyValuePair<string, List<QuoteCode>>(name, new List<QuoteCode>()));
                Save();
            }
            OnAddIndividualGroup?.Invoke(name);
            return true;
        }

        /// <summary>删除一个组（自选股组除外）</summary>
        public bool RemoveIndividualGroup(string name)
        {
            lock (_groups)
            {
                if (name == IndividualStockName || _groups.RemoveAll(g => g.Key == name) == 0) return false;
                var item = GroupElement(name);
                item?.ParentNode.RemoveChild(item);
                Save();
            }
            OnRemoveIndividualGroup?.Invoke(name);
            return true;
        }

        /// <summary>改组名；新名字为空或已有时不改</summary>
        public bool RenameIndividualGroup(string oldName, string newName)
        {
            lock (_groups)
            {
                int index = _groups.FindIndex(g => g.Key == oldName);
                if (index < 0 || string.IsNullOrWhiteSpace(newName) || _groups.Any(g => g.Key == newName)) return false;
                _groups[index] = new KeyValuePair<string, List<QuoteCode>>(newName, _groups[index].Value);
                GroupElement(oldName)?.SetAttribute("Title", newName);
                Save();
            }
            OnRenameIndividualGroup?.Invoke(oldName, newName);
            return true;
        }

        private XmlElement GroupElement(string name)
        {
            return _document?.DocumentElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.GetAttribute("Title") == name);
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
