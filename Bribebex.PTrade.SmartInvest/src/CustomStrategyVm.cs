/*
 * Holds one row of the custom strategy list: its id, display name, checked state and whether it
 * can be edited. Each value is stored and raised for change through ViewModelBase, keyed by the
 * property expression, so bindings update whenever the table or a clear handler sets IsChecked.
 */
namespace Bribebex.PTrade.SmartInvest
{
    using TORREBEX.WPF.Core;

    /// <summary>
    /// 模型
    /// </summary>
    public class CustomStrategyVm : ViewModelBase
    {
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 模型Id
        /// </summary>
        public string Id
        {
            get { return GetValue(() => Id); }
            set { SetValue(() => Id, value); }
        }

        /// <summary>
        /// 模型名称
        /// </summary>
        public string CustomStrategyName
        {
            get { return GetValue(() => CustomStrategyName); }
            set { SetValue(() => CustomStrategyName, value); }
        }

        /// <summary>
        /// 当前选中的模型是否允许修改
        /// </summary>
        public bool IsCanChange
        {
            get { return GetValue(() => IsCanChange); }
            set { SetValue(() => IsCanChange, value); }
        }

    }
}
