using System;
using System.Collections.Concurrent;

namespace Bribebex.PTrade.Quantization
{
    /// <summary>
    /// Captions of the back-test result summaries.
    /// </summary>
    public class ViewResource
    {
        public string DefaultNull => "--";
        public string StrategyReturn1 => "策略收益";
        public string StrategyReturn2 => "基准收益";
        public string HistoryIndexAlpha => "阿尔法";
        public string HistoryIndexBeta => "贝塔";
        public string HistoryIndexDrawDown => "最大回撤";
        public string HistoryIndexSharpe => "夏普比率";
        public string HistoryIndexSortino => "索提诺比率";
    }

    /// <summary>
    /// Hands out one instance of each caption class.
    /// </summary>
    public static class ResourceUtil
    {
        private static readonly ConcurrentDictionary<Type, object> classes = new ConcurrentDictionary<Type, object>();

        public static T GetReourceClass<T>() where T : new()
        {
            return (T)classes.GetOrAdd(typeof(T), t => new T());
        }
    }
}
