/*
 * Keeps lists of data per key in a thread-safe dictionary for the evaluation system. SetDatas
 * stores a list only the first time a key is seen, and GetDatas hands back that same stored list,
 * or null when the key was never set.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service
{
    using TORREBEX.Log;
    using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
    using OxyPlot;
    using System.Windows;

    /// <summary>
    /// Wraps a backtest identifier so it can be used as a cache key.
    /// </summary>
    internal class BacktestDetailsCacheKey
    {
        public string BacktestID { get; set; }
        public BacktestDetailsCacheKey()
        { }

        public BacktestDetailsCacheKey(string backtestID)
        {
            BacktestID = backtestID;
        }
    }
    /// <summary>
    /// 评判系统缓存
    /// </summary>
    public class CacheService<TKey, TData> : ICacheService<TKey, TData>
    {
        private ConcurrentDictionary<TKey, IList<TData>> _cache = new ConcurrentDictionary<TKey, IList<TData>>();
        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public IList<TData> GetDatas(TKey key)
        {
            // An unknown key gives null rather than an empty list, so callers must check for null.
            if (_cache.ContainsKey(key)) return _cache[key];
            return null;
        }

        /// <summary>
        /// 存储数据
        /// </summary>
        /// <param name="key"></param>
        /// <param name="datas"></param>
        public void SetDatas(TKey key, IList<TData> datas)
        {
            // An existing entry is never replaced, so a second call with the same key keeps the
            // first list.
            if (!_cache.ContainsKey(key))
                _cache.TryAdd(key, datas);
        }
    }
}
