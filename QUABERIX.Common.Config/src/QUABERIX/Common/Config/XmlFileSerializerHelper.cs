/*
 * Converts objects to and from XML text with XmlSerializer for the XML configuration provider.
 */
using System.IO;
using System.Xml.Serialization;

namespace QUABERIX.Common.Config
{
    public class XmlFileSerializerHelper
    {
        /// <summary>
        /// 反序列化
        /// </summary>
        /// <typeparam name="T">实体类型</typeparam>
        /// <param name="xml">序列化后的字符串</param>
        /// <returns>实体</returns>
        public static T Deserialize<T>(string xml)
        {
            // A new serializer is built for T on each call; T must be a type XmlSerializer can
            // handle, such as a public class with a parameterless constructor.
            var serializer = new XmlSerializer(typeof(T));
            var result = default(T);
            try
            {
                using (var reader = new StringReader(xml))
                {
                    object obj = serializer.Deserialize(reader);
                    if (obj is T)
                    {
                        result = (T)obj;
                    }
                }
            }
            catch
            {
                // Any failure, including empty or malformed text, returns default(T), which is
                // null for reference types.
                result = default(T);
            }
            return result;
        }

        /// <summary>
        /// 序列化
        /// </summary>
        /// <typeparam name="T">实体类型</typeparam>
        /// <param name="xml">object</param>
        /// <returns>序列化后的字符串</returns>
        public static string Serialize<T>(T xml)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var memoryStream = new MemoryStream())
            {
                serializer.Serialize(memoryStream, xml);
                // Rewinds after writing; without this ReadToEnd would start at the end and return
                // an empty string.
                memoryStream.Position = 0;
                using (var reader = new StreamReader(memoryStream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
