/*
 * Reads an XML configuration file into an object tree: a root holding one Adapter, which names an
 * assembly and a class and carries a list of key/value pairs. Load first checks that the file
 * exists, then parses it with DTD processing prohibited and no resolver. It then walks each
 * Adapter child of the root element and maps its attributes and CustomData properties. Each
 * Adapter element replaces the one before it, so only the last one is kept. Any failure during
 * parsing or mapping is rethrown as InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace QUABERIX.Adapter.Information
{
    /// <summary>
    /// the root of the configuration file 
    /// </summary>
    public class InfoAdapterConfig
    {
        #region members
        /// <summary>
        /// The constructor fills this with an empty Adapter, so a file with no Adapter element
        /// still yields a non-null InformationAdapter whose members are all null.
        /// </summary>
        Adapter _Adapter;
        #endregion

        #region constructuor
        /// <summary>
        /// default constructuor
        /// </summary>
        public InfoAdapterConfig()
        {
            this._Adapter = new Adapter();
        }       
        #endregion

        #region Properties
        /// <summary>
        /// the information adapter configuration
        /// </summary>
        public Adapter InformationAdapter
        {
            get { return _Adapter; }
            set { _Adapter = value; }
        }      
        #endregion

        #region static methods
        /// <summary>
        /// Load a configuration file 
        /// </summary>
        /// <param name="configFile">the file to load</param>
        /// <returns>the loaded configuration file</returns>
        public static InfoAdapterConfig Load(string configFile)
        {
            // This check runs before the try block, so a missing file raises FileNotFoundException
            // unwrapped instead of InvalidOperationException.
            if (!File.Exists(configFile))
                throw new FileNotFoundException("the specefied file was not found!");

            try
            {
                InfoAdapterConfig config = new InfoAdapterConfig();
                XElement element;
                XmlReaderSettings settings = new XmlReaderSettings();
                // DTDs are rejected and external resources are never resolved, so a document
                // containing a DOCTYPE fails to load and the catch below wraps that error.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(configFile, settings))
                {
                    element = XElement.Load(reader);
                }

                // Only direct children of the root element count, and XML names match
                // case-sensitively, so an element named adapter is ignored.
                if (element.Element("Adapter") != null)
                {
                    config.InformationAdapter = new Adapter();

                    Adapter tmpAdapter = null;
                    foreach (XElement adapterElement in element.Elements("Adapter"))
                    {
                        tmpAdapter = new Adapter();
                        // Name falls back to an empty string, but Assembly and Class have no
                        // fallback: if either attribute is missing, calling Value on null throws,
                        // and the catch wraps that error.
                        tmpAdapter.Name = adapterElement.Attribute("Name") == null ? string.Empty : adapterElement.Attribute("Name").Value;
                        tmpAdapter.Assembly = adapterElement.Attribute("Assembly").Value;
                        tmpAdapter.ClassName = adapterElement.Attribute("Class").Value;

                        // CustomData is never null after Load; it stays empty when there is no
                        // CustomData element. Only the first CustomData element's Property
                        // children are read.
                        tmpAdapter.CustomData = new List<InformationAdapterConfig>();
                        if (adapterElement.Element("CustomData") != null)
                        {
                            foreach (XElement infoAdaptercustomDataElement in adapterElement.Element("CustomData").Elements("Property"))
                            {
                                // Key and Value are both required attributes. Duplicate keys are
                                // not merged; each Property becomes its own entry, in file order.
                                tmpAdapter.CustomData.Add(new InformationAdapterConfig()
                                {
                                    Key = infoAdaptercustomDataElement.Attribute("Key").Value,
                                    Value = infoAdaptercustomDataElement.Attribute("Value").Value
                                });
                            }
                        }
                        // This assignment runs once per Adapter element, so with two Adapter
                        // elements the second overwrites the first.
                        config.InformationAdapter = tmpAdapter;
                    }

                }
                return config;
            }
            catch (Exception ex)
            {
                // The inner exception is concatenated into the message as text, not passed as
                // InnerException, so callers only see its string form.
                throw new InvalidOperationException("error occurs while loading the configuration!\n" + ex);
            }
        }
        #endregion
    }

    /// <summary>
    /// information adapter configuration for a specific adapter
    /// </summary>
    public class Adapter
    {
        #region members
        /// <summary>
        /// A new Adapter leaves every field null, CustomData included; only Load sets CustomData to
        /// a list.
        /// </summary>
        string _Name;
        string _Assembly;
        string _classname;
        List<InformationAdapterConfig> _CustomData;
        #endregion

        #region constructuor
        /// <summary>
        /// default constructuor
        /// </summary>
        public Adapter()
        { }
        #endregion

        #region Properties
        /// <summary>
        /// the adapter friendly name
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>
        /// the assembly name
        /// </summary>
        public string Assembly
        {
            get { return _Assembly; }
            set { _Assembly = value; }
        }

        /// <summary>
        /// the class name
        /// </summary>
        public string ClassName
        {
            get { return _classname; }
            set { _classname = value; }
        }

        /// <summary>
        /// custom configuration data
        /// </summary>
        public List<InformationAdapterConfig> CustomData
        {
            get { return _CustomData; }
            set { _CustomData = value; }
        }
        #endregion
    }

    /// <summary>
    /// information adapter custom configuration data
    /// </summary>
    public class InformationAdapterConfig
    {
        #region members
        /// <summary>
        /// Both values are stored exactly as read from the attributes, with no trimming or
        /// validation.
        /// </summary>
        string _Key;
        string _Value;
        #endregion

        #region constructuor
        /// <summary>
        /// defaul constructuor
        /// </summary>
        public InformationAdapterConfig()
        { }
        #endregion

        #region properties
        /// <summary>
        /// configuration data key
        /// </summary>
        public string Key
        {
            get { return _Key; }
            set { _Key = value; }
        }

        /// <summary>
        /// configuration data value
        /// </summary>
        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
        #endregion
    }
}
