/*
 * Named parameter with a numeric default, stored as XML attributes.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace QFormulaTool
{
    [Serializable]
    public class Param
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
        /// <summary>
        /// XmlSerializer leaves zero here when the attribute is absent.
        /// </summary>
        [XmlAttribute("default")]
        public double Default { get; set; }
    }
}
