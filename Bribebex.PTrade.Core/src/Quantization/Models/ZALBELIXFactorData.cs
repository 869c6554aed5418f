/*
 * Holds one factor row for a screening editor. It carries the factor's identity and naming, a list
 * of filter types with the chosen one and its key, one or two bound values with a unit, and a list
 * of algorithm types and parameters with the chosen ones. Each property is stored through the
 * BindableBase GetValue and SetValue helpers, keyed by a lambda naming the property. The option
 * lists and the current choices are separate properties, and nothing here checks that a choice
 * comes from its list.
 */
using System.Collections.Generic;
using Bribebex.PTrade.Core.Quantization.HttpRequest;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    /// <summary>
    /// KSAI因子信息
    /// </summary>
    public class ZALBELIXFactorData : BindableBase
    {
        /// <summary>
        /// 初始化<see cref="ZALBELIXFactorData"/>的新实例。
        /// </summary>
        public ZALBELIXFactorData()
        {

        }

        /// <summary>
        /// 因子ID
        /// </summary>
        public string FactorID
        {
            get { return GetValue(() => FactorID); }
            set { SetValue(() => FactorID, value); }
        }

        /// <summary>
        /// 因子
        /// </summary>
        public string FactorMain
        {
            get { return GetValue(() => FactorMain); }
            set { SetValue(() => FactorMain, value); }
        }

        /// <summary>
        /// 归属
        /// </summary>
        public string FactorType
        {
            get { return GetValue(() => FactorType); }
            set { SetValue(() => FactorType, value); }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string FactorName
        {
            get { return GetValue(() => FactorName); }
            set { SetValue(() => FactorName, value); }
        }

        /// <summary>
        /// 筛选类型集合:数值区间，排序筛选
        /// </summary>
        public IList<ZALBELIXKeyValueInfo> SelectionType
        {
            get { return GetValue(() => SelectionType); }
            set { SetValue(() => SelectionType, value); }
        }

        /// <summary>
        /// 当前筛选类型:数值区间，排序筛选
        /// </summary>
        public ZALBELIXKeyValueInfo CurrentSelectionType
        {
            // CurrentSelectionType and CurrentSelectionKey are set independently, so a caller that
            // changes one must update the other for them to agree.
            get { return GetValue(() => CurrentSelectionType); }
            set { SetValue(() => CurrentSelectionType, value); }
        }
        /// <summary>
        /// 当前筛选类型:数值区间，排序筛选
        /// </summary>
        public string CurrentSelectionKey
        {
            get { return GetValue(() => CurrentSelectionKey); }
            set { SetValue(() => CurrentSelectionKey, value); }
        }


        /// <summary>
        /// 是否单值筛选（不是单值筛选，需要填写两个数值）
        /// </summary>
        public bool? IsSingleValue
        {
            // This is nullable, so null leaves the mode undecided. Nothing here requires
            // FactorValue2 to be set when this is false, or ignores it when this is true.
            get { return GetValue(() => IsSingleValue); }
            set { SetValue(() => IsSingleValue, value); }
        }
        /// <summary>
        /// 筛选范围值
        /// </summary>
        public decimal FactorValue
        {
            // The bound values are non-nullable decimals, and nothing checks that FactorValue is
            // no greater than FactorValue2 when they form a range.
            get { return GetValue(() => FactorValue); }
            set { SetValue(() => FactorValue, value); }
        }
        /// <summary>
        /// 筛选范围值2
        /// </summary>
        public decimal FactorValue2
        {
            get { return GetValue(() => FactorValue2); }
            set { SetValue(() => FactorValue2, value); }
        }
        /// <summary>
        /// 数值单位
        /// </summary>
        public string FactorUnit
        {
            get { return GetValue(() => FactorUnit); }
            set { SetValue(() => FactorUnit, value); }
        }

        /// <summary>
        /// 算法名称集合:权值，排序
        /// </summary>
        public IList<ZALBELIXKeyValueInfo> AlgoType
        {
            get { return GetValue(() => AlgoType); }
            set { SetValue(() => AlgoType, value); }
        }
        /// <summary>
        /// 当前算法名称集合:权值，排序
        /// </summary>
        public ZALBELIXKeyValueInfo CurrentAlgoType
        {
            // As with the filter type, this choice is not checked against AlgoType.
            get { return GetValue(() => CurrentAlgoType); }
            set { SetValue(() => CurrentAlgoType, value); }
        }

        /// <summary>
        /// 算法名称的因子
        /// </summary>
        public IList<ZALBELIXKeyValueInfo> AlgoParams
        {
            get { return GetValue(() => AlgoParams); }
            set { SetValue(() => AlgoParams, value); }
        }
        /// <summary>
        /// 当前算法名称的因子
        /// </summary>
        public string CurrentAlgoParams
        {
            // The current parameter is a single string while AlgoParams is a list of key-value
            // items, so it holds text rather than one of those items.
            get { return GetValue(() => CurrentAlgoParams); }
            set { SetValue(() => CurrentAlgoParams, value); }
        }

    }

}
