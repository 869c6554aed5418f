using System.Xml;

namespace TORREBEX.Tools
{
    /// <summary>
    /// Reads nodes of an XML document by path.
    /// </summary>
    public class HSXmlReader
    {
        public XmlDocument Document { get; set; }

        /// <summary>
        /// The index-th node that the XPath selects, or null.
        /// </summary>
        public XmlNode GetXmlNode(string path, int index)
        {
            var nodes = Document?.SelectNodes(path);
            return nodes != null && index >= 0 && index < nodes.Count ? nodes[index] : null;
        }
    }
}
