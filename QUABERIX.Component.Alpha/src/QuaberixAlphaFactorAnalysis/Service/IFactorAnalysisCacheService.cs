/*
 * Generic key-to-data cache contract with GetDatas and SetDatas.
 */
namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Service
{
    public interface IFactorAnalysisCacheService<TKey,TData>
    {
        TData GetDatas(TKey key);
        void SetDatas(TKey key, TData datas);
    }
}
