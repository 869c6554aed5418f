/*
 * Holds one factor's state: four identity strings, then parameter settings in which each option
 * list (SelectionType, AlgoType, AlgoParams, AlgoObject) sits beside its current choice. Every
 * property reads and writes through the base class's GetValue and SetValue, passing a lambda that
 * names the property itself, so the class declares no backing fields. The settings match the
 * fields of WQuantFactorInit, but no mapping between the two is part of this type.
 */
using System.Collections.Generic;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class WQuantFactorData : BindableBase
    {
        /// <summary>
        /// The empty constructor sets nothing, so every list and current choice starts at whatever
        /// the base GetValue returns for a property never set.
        /// </summary>
        public WQuantFactorData()
        {
        }

        #region 系统属性
        /// <summary>
        /// 唯一表示的ID
        /// </summary>
        public string FactorID
        {
            get { return GetValue<string>(() => FactorID); }
            set { SetValue(() => FactorID, value); }
        }

        /// <summary>
        /// 因子中文
        /// </summary>
        public string FactorMain
        {
            get { return GetValue<string>(() => FactorMain); }
            set { SetValue(() => FactorMain, value); }
        }

        /// <summary>
        /// 因子类型
        /// </summary>
        public string FactorType
        {
            get { return GetValue<string>(() => FactorType); }
            set { SetValue(() => FactorType, value); }
        }

        /// <summary>
        /// 因子类型名称
        /// </summary>
        public string FactorName
        {
            get { return GetValue<string>(() => FactorName); }
            set { SetValue(() => FactorName, value); }
        }
        #endregion

        #region 参数设置
        /// <summary>
        /// 选股方式
        /// </summary>
        public IList<WQuantKeyValueInfo> SelectionType
        {
            // Replacing the list goes through SetValue, but adding to or removing from the
            // existing IList does not call this setter.
            get { return GetValue<IList<WQuantKeyValueInfo>>(() => SelectionType); }
            set { SetValue(() => SelectionType, value); }
        }
        /// <summary>
        /// The current choice is held twice, as CurrentSelectionType here and CurrentSelectionKey
        /// below; neither setter updates the other, so code that changes one must keep the other in
        /// step.
        /// </summary>
        public WQuantKeyValueInfo CurrentSelectionType
        {
            get { return GetValue<WQuantKeyValueInfo>(() => CurrentSelectionType); }
            set { SetValue(() => CurrentSelectionType, value); }
        }

        /// <summary>
        /// 选股当前方式
        /// </summary>
        public string CurrentSelectionKey
        {
            get { return GetValue<string>(() => CurrentSelectionKey); }
            set { SetValue(() => CurrentSelectionKey, value); }
        }

        /// <summary>
        /// 因子是否单值
        /// </summary>
        public bool? IsSingleValue
        {
            // Nullable, so it has three states: true, false and null; treat null on its own rather
            // than as false.
            get { return GetValue<bool?>(() => IsSingleValue); }
            set { SetValue(() => IsSingleValue, value); }
        }

        /// <summary>
        /// 因子数值
        /// </summary>
        public decimal FactorValue
        {
            get { return GetValue<decimal>(() => FactorValue); }
            set { SetValue(() => FactorValue, value); }
        }

        /// <summary>
        /// 因子数值2
        /// </summary>
        public decimal FactorValue2
        {
            // A second decimal beside FactorValue; nothing in this type reads IsSingleValue to
            // decide whether this one is used.
            get { return GetValue<decimal>(() => FactorValue2); }
            set { SetValue(() => FactorValue2, value); }
        }

        /// <summary>
        /// 因子单位
        /// </summary>
        public string FactorUnit
        {
            get { return GetValue<string>(() => FactorUnit); }
            set { SetValue(() => FactorUnit, value); }
        }

        /// <summary>
        /// 算法
        /// </summary>
        public IList<WQuantKeyValueInfo> AlgoType
        {
            get { return GetValue<IList<WQuantKeyValueInfo>>(() => AlgoType); }
            set { SetValue(() => AlgoType, value); }
        }
        //当前算法
        public WQuantKeyValueInfo CurrentAlgoType
        {
            get { return GetValue<WQuantKeyValueInfo>(() => CurrentAlgoType); }
            set { SetValue(() => CurrentAlgoType, value); }
        }

        /// <summary>
        /// 规则
        /// </summary>
        public IList<WQuantKeyValueInfo> AlgoParams
        {
            get { return GetValue<IList<WQuantKeyValueInfo>>(() => AlgoParams); }
            set { SetValue(() => AlgoParams, value); }
        }
        //当前规则
        public string CurrentAlgoParams
        {
            // Unlike the other current choices, this is a plain string rather than a
            // WQuantKeyValueInfo, so it cannot hold a whole AlgoParams entry, only a string such
            // as one of its fields.
            get { return GetValue<string>(() => CurrentAlgoParams); }
            set { SetValue(() => CurrentAlgoParams, value); }
        }

        /// <summary>
        /// 对象
        /// </summary>
        public IList<WQuantKeyValueInfo> AlgoObject
        {
            get { return GetValue<IList<WQuantKeyValueInfo>>(() => AlgoObject); }
            set { SetValue(() => AlgoObject, value); }
        }
        //当前对象
        public WQuantKeyValueInfo CurrentAlgoObject
        {
            get { return GetValue<WQuantKeyValueInfo>(() => CurrentAlgoObject); }
            set { SetValue(() => CurrentAlgoObject, value); }
        }

        #endregion
    }
}
