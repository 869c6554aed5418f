/*
 * Loads a Config from the embedded XML resource "Dict/OTCFundDictionary.xml" on first read of
 * Instance and returns that same object on every later read. Loading uses double-checked locking,
 * so concurrent first readers deserialize only once. If deserialization throws, the exception is
 * logged and Instance returns null. The field stays null in that case, so the next read tries the
 * load again.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Xml.Serialization;
using Bribebex.Core;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.OTCFund.Models
{
    /// <summary>
    /// XML字典
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class OTCFundDictionary
    {
        /// <summary>
        /// Private lock object, taken only while the dictionary has not yet been loaded.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Stays null until a load succeeds; it also stays null if the deserialized object is not a
        /// Config, because of the "as" cast.
        /// </summary>
        private static Config _fieldmapDict = null;
        /// <summary>
        /// Gets the FieldMap Instance.
        /// </summary>     
        /// <value>
        /// The FieldMap.
        /// </value>
        public static Config Instance
        {
            get
            {
                // Fast path: once loaded, reads return without taking the lock.
                if (_fieldmapDict == null)
                {
                    lock (_lock)
                    {
                        // Second check inside the lock: a thread that waited while another thread
                        // loaded the dictionary finds it set and skips a second deserialization.
                        if (_fieldmapDict == null)
                            try
                            {
                                using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Dict/OTCFundDictionary.xml"))
                                {
                                    var xmlSerializer = new XmlSerializer(typeof(Config));
                                    _fieldmapDict = xmlSerializer.Deserialize(stream) as Config;
                                }
                            }
                            catch (System.Exception e)
                            {
                                // The exception is swallowed after logging, so this getter returns
                                // null instead of throwing.
                                TORREBEX.WPF.Core.UcfContext.LogException(e);
                            }
                    }
                }

                return _fieldmapDict;
            }
        }
    }
}
