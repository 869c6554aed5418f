/*
 * Ensures a Settings folder and a default OptionalStock.xml exist, then hands that file to
 * UserContext.IndividualManager for loading, with the service exposed as a shared singleton.
 */
using QUABERIX.Component.Quote;
using System.IO;
using System.Xml;
using Bribebex.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 自选功能服务
    /// </summary>
    public class OptionalService : BindableBase
    {
        /// <summary>
        /// 获取单例实体
        /// </summary>
        public static OptionalService Instance
        {
            get { return Singleton<OptionalService>.Instance; }
        }

        /// <summary>
        /// 加载自选股数据
        /// </summary>
        public void LoadOptionalStockData()
        {
            // Relative paths resolve against the process's current directory, not necessarily the
            // executable's folder.
            if (!Directory.Exists("Settings"))
            {
                Directory.CreateDirectory("Settings");
            }

            string fullFilePath = string.Format("Settings/OptionalStock.xml");
            //如果不存在就新创建默认文件文件
            if (!File.Exists(fullFilePath))
            {
                // The default file has one Settings root holding a single Alias element with an
                // empty QuoteCodes list.
                XmlDocument xmldoc = new XmlDocument();
                XmlDeclaration xmldecl = xmldoc.CreateXmlDeclaration("1.0", "utf-8", "");
                xmldoc.AppendChild(xmldecl);

                XmlElement root = xmldoc.CreateElement("Settings");
                xmldoc.AppendChild(root);

                XmlElement Item = xmldoc.CreateElement("Alias");
                Item.SetAttribute("Title", "自选股");
                Item.SetAttribute("QuoteCodes", "");
                Item.SetAttribute("DataType", "CODELIST");
                root.AppendChild(Item);

                xmldoc.Save(fullFilePath);
            }
            // Runs whether the file was just created or already existed; an existing file is never
            // overwritten.
            UserContext.IndividualManager.LoadData(fullFilePath);
        }
    }
}
