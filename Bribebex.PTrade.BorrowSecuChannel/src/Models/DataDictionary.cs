/*
 * Lazily builds one Config by XML-deserializing a resource embedded in the executing assembly.
 * Every later caller then gets that same object.
 */
using QUABERIX.Common.Models;
using Bribebex.Core;
using TORREBEX.WPF.Core;
using System;

namespace Bribebex.PTrade.BorrowSecuChannel.Models
{
    public static class DataDictionary
    {
        static readonly object lockObj = new object();

        private static Config instance = null;
        public static Config Instance
        {
            get
            {
                // The outer check skips the lock once the config is loaded. The inner check stops
                // a thread that waited on the lock from loading it a second time.
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            try
                            {
                                System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Bribebex.PTrade.BorrowSecuChannel.Data.Config.xml");
                                System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(Bribebex.Core.Config));
                                // The as cast gives null instead of throwing when the deserialized
                                // object is not a Config.
                                instance = xs.Deserialize(stream) as Bribebex.Core.Config;
                            }
                            catch (Exception ex)
                            {
                                // On failure the exception is logged and instance stays null, so
                                // this call returns null and the next access tries the load again.
                                UcfContext.LogException(ex, null);
                            }
                        }
                    }
                }
                return instance;
            }
        }
    }
}
