using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace QFormulaTool
{
    /// <summary>公式设置（Index.xml）：各指标公式的名称、简介、参数与内容。</summary>
    [XmlRoot("root")]
    public class FormulaIndexRoot
    {
        [XmlElement("index")]
        public Index Index { get; set; }
    }

    public class Index
    {
        [XmlElement("item")]
        public List<IndexItem> Items { get; set; } = new List<IndexItem>();
    }

    public class IndexItem
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("description")]
        public string Description { get; set; }

        [XmlElement("param")]
        public List<Param> Params { get; set; } = new List<Param>();

        [XmlElement("content")]
        public string Content { get; set; }

        /// <summary>连同参数一起复制，改副本不影响原公式。</summary>
        public IndexItem Copy()
        {
            return new IndexItem
            {
                Name = Name,
                Description = Description,
                Content = Content,
                Params = (Params ?? new List<Param>()).Select(p => new Param { Name = p.Name, Default = p.Default }).ToList()
            };
        }
    }

    /// <summary>公式函数列表（Function.xml）：按类列出可用的函数。</summary>
    [XmlRoot("root")]
    public class FormulaFunctionRoot
    {
        [XmlElement("type")]
        public List<FormulaFunctionType> FunctionTypes { get; set; } = new List<FormulaFunctionType>();
    }

    public class FormulaFunctionType
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlElement("function")]
        public List<FormulaFunction> Functions { get; set; } = new List<FormulaFunction>();
    }

    public class FormulaFunction
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlElement("item")]
        public FormulaFunctionItem Item { get; set; }
    }

    /// <summary>函数的说明与用例。</summary>
    public class FormulaFunctionItem
    {
        [XmlAttribute("description")]
        public string Description { get; set; }

        [XmlAttribute("suchas")]
        public string Suchas { get; set; }

        public override string ToString()
        {
            return Description + " " + Suchas;
        }
    }

    /// <summary>保存或删除公式后交给宿主：全部公式与保存的那一个。</summary>
    public class SaveFormulaEventArgs : EventArgs
    {
        public SaveFormulaEventArgs(FormulaIndexRoot formulaIndexRoot, IndexItem item)
        {
            FormulaIndexRoot = formulaIndexRoot;
            Item = item;
        }

        public FormulaIndexRoot FormulaIndexRoot { get; private set; }

        public IndexItem Item { get; private set; }
    }

    /// <summary>XML 与对象互转；读不了的 XML 得 null。</summary>
    public static class XmlSerializerHelper
    {
        public static T Deserialize<T>(string xml) where T : class
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }
            try
            {
                using (var reader = new StringReader(xml))
                {
                    return new XmlSerializer(typeof(T)).Deserialize(reader) as T;
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>不带 XML 声明，写进任何编码的文件都读得回。</summary>
        public static string Serialize(object value)
        {
            var builder = new StringBuilder();
            using (var writer = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
            {
                new XmlSerializer(value.GetType()).Serialize(writer, value);
            }
            return builder.ToString();
        }
    }
}
