using System.Reflection;
using System.Xml.Serialization;
using Bribebex.Core;

namespace Bribebex.PTrade.OTCSwap
{
    /// <summary>
    /// The part's data dictionary (Dict/DataDictionary.xml, embedded): loaded once; a failed load is logged and reads as null.
    /// </summary>
    public static class DataDictionary
    {
        private static readonly object _lock = new object();
        private static Config _instance;

        public static Config Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                            try
                            {
                                var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Dict/DataDictionary.xml");
                                _instance = new XmlSerializer(typeof(Config)).Deserialize(stream) as Config;
                            }
                            catch (System.Exception e)
                            {
                                TORREBEX.WPF.Core.UcfContext.LogException(e);
                            }
                    }
                }
                return _instance;
            }
        }
    }
}
