/*
 * Describes one node of a factor tree for a WPF view: identity strings, option lists, a checked
 * flag and child nodes of the same type, so the tree can nest to any depth. Properties read and
 * write through BindableBase GetValue/SetValue, keyed by a lambda naming the property. The
 * constructor gives every new node an empty Children list, and MySelf exposes the node itself for
 * binding.
 */
using System.Collections.Generic;
using System.Windows;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models {
    //因子树节点信息
    public class WQuantFactorTree : BindableBase {
        #region Construct
        public WQuantFactorTree() {
            // Starting with an empty list lets code walk Children on a leaf without a null check,
            // though the setter can still assign null later.
            Children = new List<WQuantFactorTree>();
        }
        #endregion
        #region Public Property
        /// <summary>
        /// Returns this instance, so a binding path of MySelf yields the whole node object rather
        /// than one of its properties.
        /// </summary>
        public WQuantFactorTree MySelf => this;
        //因子ID
        public string FactorID {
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
        //算法参数
        public IList<WQuantKeyValueInfo> AlgoParams {
            get { return GetValue(() => AlgoParams); }
            set { SetValue(() => AlgoParams, value); }
        }
        //算法类型
        public IList<WQuantKeyValueInfo> AlgoType {
            get { return GetValue(() => AlgoType); }
            set { SetValue(() => AlgoType, value); }
        }
        //算法Object
        public IList<WQuantKeyValueInfo> AlgoObject {
            get { return GetValue(() => AlgoObject); }
            set { SetValue(() => AlgoObject, value); }
        }
        //选择
        public IList<WQuantKeyValueInfo> SelectionType {
            get { return GetValue(() => SelectionType); }
            set { SetValue(() => SelectionType, value); }
        }
        //因子名称
        public string FactorName {
            get { return GetValue(() => FactorName); }
            set { SetValue(() => FactorName, value); }
        }
        /// <summary>
        /// A plain bool, unlike the nullable IsSingleValue in WQuantFactorData; nothing here passes
        /// its value on to Children.
        /// </summary>
        public bool IsChecked {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        //子因子
        public IList<WQuantFactorTree> Children {
            get { return GetValue(() => Children); }
            set { SetValue(() => Children, value); }
        }
        #endregion
    }

}
