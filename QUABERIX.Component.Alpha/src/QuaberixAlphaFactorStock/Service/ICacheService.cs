using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service
{
    /// <summary>
    /// Key-to-list cache. SetDatas persists the list to a configuration file, so cached entries can
    /// outlive a single run.
    /// </summary>
    public interface ICacheService<TKey, TData>
    {
        /// <summary>
        /// 根据主键获取数据
        /// </summary>
        /// <param name="key">主键</param>
        /// <returns></returns>
        IList<TData> GetDatas(TKey key);

        /// <summary>
        /// 将数据缓存到配置文件中
        /// </summary>
        /// <param name="key">主键</param>
        /// <param name="datas">数据</param>
        void SetDatas(TKey key, IList<TData> datas);
    }
}
