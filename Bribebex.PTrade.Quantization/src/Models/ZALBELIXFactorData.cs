/*
 * Describes factors in two shapes: ZALBELIXFactorTree, a node that nests children of its own type
 * and carries a check flag, and ZALBELIXFactorData, a flat record that adds the chosen entries and
 * entered values for one factor. The two share FactorID, FactorMain, FactorType, FactorName and
 * the SelectionType, AlgoType and AlgoParams lists, but nothing here converts one into the other.
 * Every property is stored through the inherited GetValue/SetValue pair, with a lambda that names
 * the property.
 */
using System.Collections.Generic;
using Bribebex.PTrade.Quantization;
using Bribebex.PTrade.Quantization.HttpRequest;

namespace Bribebex.PTrade.Quantization.Models
{
    public class ZALBELIXFactorTree : Bribebex.WPF.Core.BindableBase
    {
        /// <summary>
        /// Only Children is created here, so a fresh node can be given children or walked without a
        /// null check; AlgoParams, AlgoType and SelectionType are left unset.
        /// </summary>
        public ZALBELIXFactorTree()
        {
            Children = new List<ZALBELIXFactorTree>();
        }

        /// <summary>
        /// Returns the instance itself; it has no setter and does not pass through GetValue, so it
        /// never changes for a given node.
        /// </summary>
        public ZALBELIXFactorTree MySelf
        {
            get { return this; }
        }

        /// <summary>
        /// 因子分类编号
        /// </summary>
        public string FactorID
        {
            get { return GetValue(() => FactorID); }
            set { SetValue(() => FactorID, value); }
        }

        /// <summary>
        /// 因子分类名称
        /// </summary>
        public string FactorMain
        {
            get { return GetValue(() => FactorMain); }
            set { SetValue(() => FactorMain, value); }
        }

        /// <summary>
        /// 因子分类范围
        /// </summary>
        public string FactorType
        {
            get { return GetValue(() => FactorType); }
            set { SetValue(() => FactorType, value); }
        }

        /// <summary>
        /// 因子验证参数
        /// </summary>
        public IList<ZALBELIXKeyValueInfo> AlgoParams
        {
            get { return GetValue(() => AlgoParams); }
            set { SetValue(() => AlgoParams, value); }
        }

        /// <summary>
        /// 因子验证序号
        /// </summary>
        public IList<ZALBELIXKeyValueInfo> AlgoType
        {
            get { return GetValue(() => AlgoType); }
            set { SetValue(() => AlgoType, value); }
        }

        /// <summary>
        /// 双重属性因子下拉菜单显示
        /// </summary>
        public IList<ZALBELIXKeyValueInfo> SelectionType
        {
            get { return GetValue(() => SelectionType); }
            set { SetValue(() => SelectionType, value); }
        }

        /// <summary>
        /// 因子描述
        /// </summary>
        public string FactorName
        {
            get { return GetValue(() => FactorName); }
            set { SetValue(() => FactorName, value); }
        }

        /// <summary>
        /// 是否选择
        /// </summary>
        public bool IsChecked
        {
            // Setting IsChecked on a node does not touch its children here; this class does no
            // cascading of the flag.
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 子集
        /// </summary>
        public IList<ZALBELIXFactorTree> Children
        {
            // Replacing the list through this setter discards the one made in the constructor, and
            // assigning null would bring back the need for null checks when walking the tree.
            get { return GetValue(() => Children); }
            set { SetValue(() => Children, value); }
        }
    }



    public class ZALBELIXFactorData : Bribebex.WPF.Core.BindableBase
    {
        /// <summary>
        /// Unlike the tree node, nothing is created here, so every list property stays unset until
        /// a caller assigns it.
        /// </summary>
        public ZALBELIXFactorData()
        {

        }

        /// <summary>
        /// 因子分类编号
        /// </summary>
        public string FactorID
        {
            get { return GetValue(() => FactorID); }
            set { SetValue(() => FactorID, value); }
        }

        /// <summary>
        /// 因子分类名称
        /// </summary>
        public string FactorMain
        {
            get { return GetValue(() => FactorMain); }
            set { SetValue(() => FactorMain, value); }
        }

        /// <summary>
        /// 因子
        /// </summary>
        public string FactorType
        {
            get { return GetValue(() => FactorType); }
            set { SetValue(() => FactorType, value); }
        }
        /// <summary>
        /// 因子
        /// </summary>
        public string FactorName
        {
            get { return GetValue(() => FactorName); }
            set { SetValue(() => FactorName, value); }
        }

        /// <summary>
        /// 双因子选择下拉
        /// </summary>
        public IList<ZALBELIXKeyValueInfo> SelectionType
        {
            get { return GetValue(() => SelectionType); }
            set { SetValue(() => SelectionType, value); }
        }

        /// <summary>
        /// 双因子选择下拉
        /// </summary>
        public ZALBELIXKeyValueInfo CurrentSelectionType
        {
            // CurrentSelectionType and CurrentSelectionKey are stored separately; nothing here
            // checks that the key matches the selected entry or that the entry belongs to
            // SelectionType.
            get { return GetValue(() => CurrentSelectionType); }
            set { SetValue(() => CurrentSelectionType, value); }
        }

        public string CurrentSelectionKey
        {
            get { return GetValue(() => CurrentSelectionKey); }
            set { SetValue(() => CurrentSelectionKey, value); }
        }

        /// <summary>
        /// 是否单输入（选择流动性因子用）
        /// </summary>
        public bool? IsSingleValue
        {
            // Nullable, so callers must handle null as well as true and false.
            get { return GetValue(() => IsSingleValue); }
            set { SetValue(() => IsSingleValue, value); }
        }

        /// <summary>
        /// 因子值
        /// </summary>
        public decimal FactorValue
        {
            get { return GetValue(() => FactorValue); }
            set { SetValue(() => FactorValue, value); }
        }

        /// <summary>
        /// 因子值2
        /// </summary>
        public decimal FactorValue2
        {
            // No rule here relates this value to FactorValue or to IsSingleValue; both decimals
            // are kept whatever the flag holds.
            get { return GetValue(() => FactorValue2); }
            set { SetValue(() => FactorValue2, value); }
        }

        /// <summary>
        /// 因子单位
        /// </summary>
        public string FactorUnit
        {
            get { return GetValue(() => FactorUnit); }
            set { SetValue(() => FactorUnit, value); }
        }

        /// <summary>
        /// 算法下拉菜单项
        /// </summary>
        public IList<ZALBELIXKeyValueInfo> AlgoType
        {
            get { return GetValue(() => AlgoType); }
            set { SetValue(() => AlgoType, value); }
        }

        /// <summary>
        /// 算法下拉菜单项
        /// </summary>
        public ZALBELIXKeyValueInfo CurrentAlgoType
        {
            // As with the selection pair, CurrentAlgoType is not checked against the AlgoType
            // list.
            get { return GetValue(() => CurrentAlgoType); }
            set { SetValue(() => CurrentAlgoType, value); }
        }

        /// <summary>
        /// 算法下拉菜单项
        /// </summary>
        public IList<ZALBELIXKeyValueInfo> AlgoParams
        {
            get { return GetValue(() => AlgoParams); }
            set { SetValue(() => AlgoParams, value); }
        }
        /// <summary>
        /// 算法参数当前值
        /// 模型返回算法验证参数
        /// </summary>
        public string CurrentAlgoParams
        {
            // The current parameters are one string while AlgoParams is a list of key-value
            // entries, so turning a choice from that list into this text happens outside this
            // class.
            get { return GetValue(() => CurrentAlgoParams); }
            set { SetValue(() => CurrentAlgoParams, value); }
        }
    }
}
