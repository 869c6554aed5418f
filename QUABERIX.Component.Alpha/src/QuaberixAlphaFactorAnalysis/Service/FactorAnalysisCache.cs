/*
 * Offers static get and set over one process-wide cache per element type, keyed by string.
 */
namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Service
{
    public class FactorAnalysisCache<T>
    {
        /// <summary>
        /// Each closed generic type has its own static field, so FactorAnalysisCache&lt;A&gt; and
        /// FactorAnalysisCache&lt;B&gt; never share entries.
        /// </summary>
        private static IFactorAnalysisCacheService<string, T> Cache = new FactorAnalysisCacheService<string, T>();
        public static T GetCache(string key)
        {
            return Cache.GetDatas(key);
        }

        public static void SetCache(string key, T source)
        {
            Cache.SetDatas(key, source);
        }
    }
}
