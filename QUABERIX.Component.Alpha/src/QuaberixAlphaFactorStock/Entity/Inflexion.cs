/*
 * Records one turning point found in a price series: its band type, time, price and position in
 * the source sequence.
 */
using QUABERIX.Component.Alpha.Common.Enums;
using System;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity
{
    public  class Inflexion
    {
        /// <summary>
        /// 波段类型
        /// </summary>
        public UnevenType UnevenType { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// 元素下标
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so changing the copy's Time, Value or Index leaves
        /// the original unchanged.
        /// </summary>
        public Inflexion Clone()
        {
            return (Inflexion)MemberwiseClone();
        }
    }
}
