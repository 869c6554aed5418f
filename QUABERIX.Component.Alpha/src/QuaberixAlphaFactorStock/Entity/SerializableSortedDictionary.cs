/*
 * Adds XML serialization to a sorted dictionary by implementing IXmlSerializable, so an
 * XmlSerializer can write it out and read it back. WriteXml emits one SerializableDictionary
 * element per entry in key order. Each element has a key child and a value child, filled by
 * separate XmlSerializers for TKey and TValue. ReadXml consumes the same shape and adds each pair
 * back, so the two methods must keep that element layout identical. GetSchema returns null.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity
{
    [Serializable]
    public class SerializableSortedDictionary<TKey, TValue> : System.Collections.Generic.SortedDictionary<TKey, TValue>, IXmlSerializable
    {
        public SerializableSortedDictionary()
        {
        }

        #region xml序列化

        /// <summary>
        /// Writes entries only; the wrapping element is written by the caller. An empty dictionary
        /// therefore produces an empty wrapper.
        /// </summary>
        public void WriteXml(XmlWriter write)
        {
            XmlSerializer keySerializet = new XmlSerializer(typeof(TKey));
            System.Xml.Serialization.XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
            foreach (KeyValuePair<TKey, TValue> kv in this)
            {
                write.WriteStartElement("SerializableDictionary");
                write.WriteStartElement("key");
                keySerializet.Serialize(write, kv.Key);
                write.WriteEndElement();
                write.WriteStartElement("value");
                valueSerializer.Serialize(write, kv.Value);
                write.WriteEndElement();
                write.WriteEndElement();
            }
        }

        public void ReadXml(XmlReader reader)
        {
            // The empty flag is read before advancing because, after Read, the reader has moved
            // on. A self-closing wrapper has no end tag to consume, so returning early avoids
            // reading past it.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();
            if (wasEmpty)
            {
                return;
            }
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            System.Xml.Serialization.XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
            // Loops until the wrapper's end tag. Each pass consumes one entry element, and
            // MoveToContent skips whitespace so the next check sees either another entry or the
            // end.
            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                reader.ReadStartElement("SerializableDictionary");
                reader.ReadStartElement("key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                TValue valuve = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                // Add throws on a duplicate key, so a document with the same key twice fails
                // partway through and leaves the earlier entries already added.
                this.Add(key, valuve);
                reader.MoveToContent();
            }
            // Consumes the wrapper's closing tag, leaving the reader positioned after this
            // dictionary for the caller.
            reader.ReadEndElement();
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        #endregion xml序列化
    }
}
