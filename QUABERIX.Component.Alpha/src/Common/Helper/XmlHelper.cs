using QUABERIX.Common.Config;
using System.IO;

namespace QUABERIX.Component.Alpha.Common.Helper
{
    /// <summary>
    /// Reads an XML-serialized object from a file.
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>The object in the file, or default(T) when the file is missing or does not hold a T.</summary>
        public static T FromXmlFile<T>(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return default(T);
            return XmlFileSerializerHelper.Deserialize<T>(File.ReadAllText(path));
        }
    }
}
