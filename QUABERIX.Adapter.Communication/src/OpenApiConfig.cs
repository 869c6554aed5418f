using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace QUABERIX.Adapter.Communication.http
{
    /// <summary>
    /// 开放接口的配置：各服务地址及其应用密钥，从 XML 文件读入。
    /// </summary>
    [XmlRoot("OpenApi")]
    public class OpenApiConfig
    {
        public OpenApiConfig()
        {
            Urls = new List<Url>();
        }

        [XmlElement("Url")]
        public List<Url> Urls { get; set; }

        /// <summary>读入配置文件；文件不在时为空配置。</summary>
        public static OpenApiConfig Load(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return new OpenApiConfig();
            using (var stream = File.OpenRead(path))
            {
                return (OpenApiConfig)new XmlSerializer(typeof(OpenApiConfig)).Deserialize(stream) ?? new OpenApiConfig();
            }
        }

        /// <summary>一个服务：标识、地址与应用密钥。</summary>
        public class Url
        {
            [XmlAttribute]
            public string id { get; set; }

            [XmlAttribute]
            public string address { get; set; }

            [XmlAttribute]
            public string appKey { get; set; }

            [XmlAttribute]
            public string appSecret { get; set; }
        }
    }
}
