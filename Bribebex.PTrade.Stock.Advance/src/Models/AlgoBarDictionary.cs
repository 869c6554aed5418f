/*
 * Lazily deserializes a Config from the embedded AlgoBarDictionary.xml resource the first time
 * Instance is read. Every later read returns that same object. Double-checked locking on syncRoot
 * means concurrent first reads load it only once.
 */
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Bribebex.Core;
using TORREBEX.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 配置文件节点映射
    /// </summary>
    public static class AlgoBarDictionary
    {
        private static readonly object syncRoot = new object();
        /// <summary>
        /// 配置文件节点映射
        /// </summary>
        public static Config Instance
        {
            get
            {
                // The outer check keeps reads lock-free once the config is loaded. The inner check
                // stops a thread that was waiting on the lock from loading a second time.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            try
                            {
                                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream($"Bribebex.PTrade.Stock.Advance.Models.Settings.AlgoBarDictionary.xml"))
                                {
                                    var ser = new XmlSerializer(typeof(Config));
                                    instance = ser.Deserialize(stream) as Config;
                                }
                            }
                            catch (System.Exception e)
                            {
                                // The error is logged and swallowed, so Instance returns null and
                                // the next read tries the load again.
                                UcfContext.LogException(e);
                            }
                        }
                    }
                }

                return instance;
            }
        }
        /// <summary>
        /// 配置文件节点映射
        /// </summary>
        private static Config instance = null;
    }
}
