/*
 * Maps the quote table scheme to and from XML: the root holds one fieldParams item, and its
 * fieldParam children describe the columns. Open reads a file, or returns an empty scheme when the
 * file does not exist, and Save writes the whole object back. Each item binds PropertyName, Header
 * and Visibility as named attributes and collects every other attribute in Attributes, so unknown
 * column settings are written back by Save. GetAttribute and SetAttribute work on that list, and
 * the string indexer finds a column by PropertyName and creates one when none matches.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Bribebex.PBOXFAST.MarketDetail
{
    [XmlRoot("quoteTableScheme")]
    public class QuoteBoardConfig
    {
        /// <summary>
        /// 行情表的顶层属性
        /// </summary>
        [XmlElement("fieldParams")]
        public QuoteBoardConfigItem FieldParams { get; set; }

        public QuoteBoardConfig()
        {
            // A config built in code starts with an empty FieldParams rather than null.
            FieldParams = new QuoteBoardConfigItem();
        }

        /// <summary>
        /// 读取
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static QuoteBoardConfig Open(string path)
        {
            if (!File.Exists(path))
            {
                // A missing file is not treated as an error; the caller gets an empty scheme, and
                // no file exists until Save is called.
                return new QuoteBoardConfig();
            }

            XmlSerializer serializer = new XmlSerializer(typeof(QuoteBoardConfig));
            using (StreamReader reader = new StreamReader(path))
            {
                // Malformed XML makes Deserialize throw, and the exception is not caught here.
                return serializer.Deserialize(reader) as QuoteBoardConfig;
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="path"></param>
        public void Save(string path)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(QuoteBoardConfig));
            // StreamWriter creates the file or overwrites an existing one completely.
            using (StreamWriter writer = new StreamWriter(path))
            {
                serializer.Serialize(writer, this);
            }
        }
    }

    /// <summary>
    /// 对应一个属性的设置
    /// </summary>
    public class QuoteBoardConfigItem
    {
        /// <summary>
        /// 行情表的列属性
        /// </summary>
        [XmlElement("fieldParam")]
        public List<QuoteBoardConfigItem> Fields;

        /// <summary>
        /// 属性名（代码、股票名称等）
        /// </summary>
        [XmlAttribute("PropertyName")]
        public string PropertyName { get; set; }

        /// <summary>
        /// 行情表标题
        /// </summary>
        [XmlAttribute("Header")]
        public string Header { get; set; }

        /// <summary>
        /// 是否可见
        /// </summary>
        [XmlAttribute("Visibility")]
        public string Visibility { get; set; }

        /// <summary>
        /// 其它属性
        /// </summary>
        [XmlAnyAttribute]
        public List<XmlAttribute> Attributes { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public QuoteBoardConfigItem()
        {
            // Both lists start empty, so an item built in code can be searched and extended
            // straight away.
            Fields = new List<QuoteBoardConfigItem>();
            Attributes = new List<XmlAttribute>();
        }

        /// <summary>
        /// 读取指定名称的属性值
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetAttribute(string name)
        {
            // Names match exactly and case-sensitively; with duplicate names the first one wins,
            // and a missing name returns null.
            XmlAttribute attr = Attributes.Find(x => x.Name == name);
            if (attr != null)
            {
                return attr.Value;
            }
            return null;
        }

        /// <summary>
        /// 设置指定名称的属性值
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void SetAttribute(string name, string value)
        {
            XmlAttribute attr = Attributes.Find(x => x.Name == name);
            if (attr != null)
            {
                attr.Value = value;
            }
            else
            {
                // The temporary XmlDocument only serves to create the new XmlAttribute, which is
                // then kept in the list and written out with this element's other attributes.
                XmlDocument doc = new XmlDocument();
                attr = doc.CreateAttribute(name);
                attr.Value = value;
                Attributes.Add(attr);
            }
        }

        /// <summary>
        /// 按属性名取得行情表的列属性
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public QuoteBoardConfigItem this[string propertyName]
        {
            get
            {
                // The first column whose PropertyName matches exactly is returned.
                QuoteBoardConfigItem item = Fields.Find(x => x.PropertyName == propertyName);
                if (item == null)
                {
                    // Reading the indexer has a side effect: this["Price"] on a scheme without
                    // that column appends a new item that has only PropertyName set, and Save will
                    // then write it out.
                    item = new QuoteBoardConfigItem() { PropertyName = propertyName };
                    Fields.Add(item);
                }
                return item;
            }
        }
    }
}
