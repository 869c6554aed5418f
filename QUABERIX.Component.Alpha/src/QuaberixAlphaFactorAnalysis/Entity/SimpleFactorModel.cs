/*
 * Bundles the charts of one plugin view, its plugin type, chart list and an arbitrary parameter,
 * and round-trips them through XML by hand. WriteXml nests four child elements inside a
 * SimpleFactorModel element. Enum and list go through XmlSerializer. Param is stored as a JSON
 * string next to a second JSON string naming its runtime type. ReadXml reads the same elements in
 * the same order and uses the stored type name to rebuild Param with its concrete type. Any change
 * to element names or order must be made in both methods together.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using QUABERIX.Component.Alpha.Common.Enums;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using Newtonsoft.Json;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity
{
    public class SimpleFactorModel : IXmlSerializable
    {
        /// <summary>
        /// 图表插件类型：分析面板  因子分析报告  因子调优报告
        /// </summary>
        public ChartPluginType PluginType { get; set; }

        /// <summary>
        /// 数据源
        /// </summary>
        public List<SimpleChartModel> ChartSource { get; set; } = new List<SimpleChartModel>();

        /// <summary>
        /// 参数：财务报告期
        /// </summary>
        public object Param { get; set; }

        /// <summary>
        /// Returning null is what IXmlSerializable expects when no schema is supplied.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// The reader arrives on the wrapper element that encloses this object. The method consumes
        /// everything up to and including that wrapper's end tag.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            // Steps past the wrapper's start tag so that the loop sees its children.
            reader.Read();

            var chartTypeSerializer = new XmlSerializer(typeof(ChartPluginType));
            var chartSourceSerializer = new XmlSerializer(typeof(List<SimpleChartModel>));
            var stringSerialization = new XmlSerializer(typeof(string));
            var typeSerialization = new XmlSerializer(typeof(string));

            // Defaults apply only to locals; if the wrapper has no child element, the loop never
            // runs and the properties keep their current values.
            var chartType = ChartPluginType.Panel;
            var chartSource = new List<SimpleChartModel>();

            object param = null;

            // Reads each SimpleFactorModel child until the wrapper's end tag; with several
            // children, the last one read wins.
            while (!(reader.NodeType == XmlNodeType.EndElement))
            {
                //开始SimpleFactorModel
                reader.ReadStartElement("SimpleFactorModel");

                reader.ReadStartElement("PluginType");
                chartType = (ChartPluginType)chartTypeSerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement("ChartSource");
                chartSource = (List<SimpleChartModel>)chartSourceSerializer.Deserialize(reader);
                reader.ReadEndElement();

                // ParamType holds a JSON-encoded type name written by WriteXml. A null Param was
                // written as the JSON literal null, which comes back as a null Type.
                reader.ReadStartElement("ParamType");
                var paramTypeString = (string)typeSerialization.Deserialize(reader);
                var paramType = JsonConvert.DeserializeObject<System.Type>(paramTypeString);
                reader.ReadEndElement();

                reader.ReadStartElement("Param");

                // With a known type, Param is rebuilt as that concrete type. For example, a Param
                // written from an int returns an int, not a generic JSON token.
                if (paramType != null)
                {
                    var paramPara = JsonConvert.DeserializeObject((string)stringSerialization.Deserialize(reader), paramType);
                    param = paramPara;
                }
                else
                {
                    // Without a type, the untyped parse is used; for the stored literal null this
                    // yields null, restoring a null Param.
                    var paramPara = JsonConvert.DeserializeObject((string)stringSerialization.Deserialize(reader));
                    param = paramPara;
                }

                reader.ReadEndElement();

                //结束SimpleFactorModel
                reader.ReadEndElement();


                this.PluginType = chartType;
                this.ChartSource = chartSource;
                this.Param = param;

                // Skips whitespace so that the loop test sees the wrapper's end tag instead of a
                // text node.
                reader.MoveToContent();
            }


            // Consumes the wrapper's end tag, leaving the reader after this object as the caller's
            // serializer expects.
            reader.ReadEndElement();
        }

        /// <summary>
        /// Does not write the wrapper element; the caller's serializer writes it, which is why
        /// ReadXml has to skip it.
        /// </summary>
        public void WriteXml(XmlWriter write)
        {
            var chartTypeSerializer = new XmlSerializer(typeof(ChartPluginType));
            var chartSourceSerializer = new XmlSerializer(typeof(List<SimpleChartModel>));
            var stringSerialization = new XmlSerializer(typeof(string));
            var typeSerialization = new XmlSerializer(typeof(string));

            // Computed but not used below; the Param element serializes Param again.
            var paramJson = JsonConvert.SerializeObject(Param);

            write.WriteStartElement("SimpleFactorModel");

            write.WriteStartElement("PluginType");
            chartTypeSerializer.Serialize(write, this.PluginType);
            write.WriteEndElement();

            write.WriteStartElement("ChartSource");
            chartSourceSerializer.Serialize(write, this.ChartSource);
            write.WriteEndElement();

            write.WriteStartElement("ParamType");
            // The type name is stored so that ReadXml can restore the concrete Param type, which
            // plain JSON would lose.
            if (Param != null)
            {
                typeSerialization.Serialize(write, JsonConvert.SerializeObject(Param.GetType()));
            }
            else
            {
                typeSerialization.Serialize(write, JsonConvert.SerializeObject(null));
            }
            write.WriteEndElement();

            write.WriteStartElement("Param");
            // Param is JSON text wrapped in an XML string element, so any object Json.NET can
            // serialize fits here without XmlSerializer needing to know its type.
            stringSerialization.Serialize(write, JsonConvert.SerializeObject(Param));
            write.WriteEndElement();

            write.WriteEndElement();
        }
    }
}
