/*
 * Holds one factor's editable state for a WPF view: its identity strings, the option lists it
 * offers, the item or key chosen from each, and the slider values. Every property reads and writes
 * through the BindableBase GetValue/SetValue pair, keyed by a lambda naming the property, so no
 * backing fields are declared here. Option lists come in pairs with a Current property holding the
 * pick. Several of the lists share names and types with those in WQuantFactorTree.
 */
using System.Collections.Generic;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models {
    public class WQuantFactorData : BindableBase {
        #region Construct
        public WQuantFactorData() {

        }
        #endregion
        #region Public Property
        //因子ID
        public string FactorID {
            // Both lambdas name this same property, and that lambda is what identifies the stored
            // value, so a copied property block must have both lambdas updated.
            get { return GetValue(() => FactorID); }
            set { SetValue(() => FactorID, value); }
        }
        //因子主分支
        public string FactorMain {
            get { return GetValue(() => FactorMain); }
            set { SetValue(() => FactorMain, value); }
        }
        //因子类型
        public string FactorType {
            get { return GetValue(() => FactorType); }
            set { SetValue(() => FactorType, value); }
        }
        //因子名称
        public string FactorName {
            get { return GetValue(() => FactorName); }
            set { SetValue(() => FactorName, value); }
        }
        //选择集
        public IList<WQuantKeyValueInfo> SelectionType {
            // SelectionType is the list of choices and CurrentSelectionType the chosen entry;
            // nothing here checks that the chosen entry belongs to the list.
            get { return GetValue(()=>SelectionType); }
            set { SetValue(()=>SelectionType,value); }
        }
        //选中的值
        public WQuantKeyValueInfo CurrentSelectionType {
            get { return GetValue(() => CurrentSelectionType); }
            set { SetValue(() => CurrentSelectionType, value); }
        }
        //选中的值，滑动条参数、算法参数使用此属性传值
        public string CurrentSelectionKey {
            // Unlike CurrentSelectionType, this holds a plain string key rather than a
            // WQuantKeyValueInfo, so readers get no name or unit alongside it.
            get { return GetValue(() => CurrentSelectionKey); }
            set { SetValue(() => CurrentSelectionKey, value); }
        }
        //是否是单选框
        public bool? IsSingleValue {
            // Being nullable, it has three states (true, false and null), and code testing it must
            // handle null apart from false.
            get { return GetValue(() => IsSingleValue); }
            set { SetValue(()=>IsSingleValue,value); }
        }
        //单滑动条值
        public decimal FactorValue {
            get { return GetValue(() => FactorValue); }
            set { SetValue(() => FactorValue, value); }
        }
        //双滑动起点
        public decimal FactorValue2 {
            // Paired with FactorValue for a two-ended slider; nothing here keeps the two in order,
            // so either may be the larger.
            get { return GetValue(() => FactorValue2); }
            set { SetValue(() => FactorValue2, value); }
        }
        //值的单位
        public string FactorUnit {
            get { return GetValue(() => FactorUnit); }
            set { SetValue(() => FactorUnit, value); }
        }
        //算法类型
        public IList<WQuantKeyValueInfo> AlgoType {
            get { return GetValue(()=>AlgoType); }
            set { SetValue(()=>AlgoType,value); }
        }
        //当前选择项
        public WQuantKeyValueInfo CurrentAlgoType {
            get { return GetValue(() => CurrentAlgoType); }
            set { SetValue(() => CurrentAlgoType, value); }
        }
        //算法参数
        public IList<WQuantKeyValueInfo> AlgoParams {
            get { return GetValue(()=>AlgoParams); }
            set { SetValue(()=>AlgoParams,value); }
        }
        //当前选择项
        public string CurrentAlgoParams {
            // Unlike the other Current properties, this is a string rather than an entry taken
            // from AlgoParams.
            get { return GetValue(() => CurrentAlgoParams); }
            set { SetValue(() => CurrentAlgoParams, value); }
        }
        //算法Key
        public IList<WQuantKeyValueInfo> AlgoObject {
            get { return GetValue(() => AlgoObject); }
            set { SetValue(() => AlgoObject, value); }
        }
        //当前选择项
        public WQuantKeyValueInfo CurrentAlgoObject {
            get { return GetValue(() => CurrentAlgoObject); }
            set { SetValue(() => CurrentAlgoObject, value); }
        }
        #endregion

    }
}
