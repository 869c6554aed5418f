/*
 * Stores values in a concurrent dictionary and copies them on the way in and on the way out, so
 * callers never share an instance with the cache. Each copy is an XmlSerializer round trip, and a
 * failed copy becomes the type's default value. The first value stored under a key is kept and
 * later stores for that key are ignored.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Xml.Serialization;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Service
{
    public class FactorAnalysisCacheService<TKey, TData> : IFactorAnalysisCacheService<TKey, TData>
    {
        private ConcurrentDictionary<TKey, TData> _cache = new ConcurrentDictionary<TKey, TData>();

        /// <summary>
        /// A missing key returns default, which is the same result as a failed copy, so callers
        /// cannot tell the two apart.
        /// </summary>
        public TData GetDatas(TKey key)
        {
            if (_cache.ContainsKey(key))
                return DeepCopy(_cache[key]);
            return default(TData);
        }

        /// <summary>
        /// Round-trips through XmlSerializer for the static type T, so T must be XML-serializable.
        /// A type such as SimpleFactorModel uses its own ReadXml and WriteXml here. Any exception
        /// returns default, so a null copy can be stored or returned silently.
        /// </summary>
        private T DeepCopy<T>(T obj)
        {
            try
            {
                object retval;
                using (MemoryStream ms = new MemoryStream())
                {
                    XmlSerializer xml = new XmlSerializer(typeof(T));
                    //序列化成流
                    xml.Serialize(ms, obj);
                    ms.Seek(0, SeekOrigin.Begin);
                    //反序列化成对象
                    retval = xml.Deserialize(ms);
                    ms.Close();
                }

                return (T)retval;
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        /// <summary>
        /// Adds a value only when the key is absent, so calling SetDatas("k", a) then SetDatas("k",
        /// b) leaves a copy of a, and GetDatas("k") returns a fresh copy of a. A null key throws
        /// from ConcurrentDictionary.
        /// </summary>
        public void SetDatas(TKey key, TData datas)
        {
            // If two threads pass this check together, TryAdd still keeps only one of the values
            // and ignores the other.
            if (!_cache.ContainsKey(key))
                _cache.TryAdd(key, DeepCopy(datas));
        }
    }

}
