/*
 * Generic base for values computed from base data: every member is a virtual no-op or empty
 * default that subclasses override to record values and expose the latest one through LastValue,
 * which only subclasses can set.
 */
using System.Collections.Generic;
using QUABERIX.Common.Models;

namespace SELLAFEN.CalculateManager
{
    /// <summary>
    /// 通过基础数据计算指标
    /// </summary>
    public class CalcValueBase<T>
    {
        public T LastValue { get; protected set; }

        /// <summary>
        /// 针对不需要保存缓存的指标
        /// </summary>
        /// <param name="value"></param>
        public virtual void Add(T value) { }

        public virtual void Update(T value) { }

        public virtual void Add(List<T> list) { }

        public virtual List<T> GetValueList()
        {
            // A new empty list is returned on each call, so callers get an empty list instead of
            // null when a subclass keeps no values.
            return new List<T>();
        }

        public virtual List<double> GetDoubleValueList()
        {
            return new List<double>();
        }

        public virtual void ClearValueList() { }

    }
}
